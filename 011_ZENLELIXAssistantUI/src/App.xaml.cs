using ZENLELIX.Assistant.Services.Extensions.DependencyInjection;
using ZENLELIX.Core.Infrastructure;
using ZENLELIX.Core.Infrastructure.Extensions;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.UI;

using System;
using System.IO;
using System.Threading;
using System.Windows;
using AutoUpgrade.Extensions.DependencyInjection;
using Auth.Extensions;
using Extensions;
using Installer.Communication.Extensions;
using Instances.Communication.Extensions;
using Messaging;
using Messaging.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Models;
using Nito.AsyncEx;
using Serilog;
using Services;
using Services.Entities;
using Settings;
using Settings.Extensions.DependencyInjection;
using States;
using ViewModels;
using ViewModels.PersonalAccessToken;
using ViewModels.Popup;
using ViewModels.Popup.Content;
using ViewModels.Product;
using ViewModels.Products;

/// <summary>
///     Interaction logic for App.xaml
/// </summary>
public partial class App
{
    /// <summary>
    /// The mutex is held in a static field for the whole process lifetime, so the named mutex stays
    /// owned and later launches detect this instance.
    /// </summary>
    private static Mutex _singleInstanceMutex;
    /// <summary>
    /// The Global prefix places the mutex in the machine-wide kernel namespace, so a second launch
    /// is detected even from another session.
    /// </summary>
    private const string SINGLE_INSTANCE_MUTEX_NAME = "Global\\ZenleLixAssistantSignleInstanceMutex";

    /// <summary>Initializes a new instance of the <see cref="App" /> class.</summary>
    public App()
    {
        // The provider is built before InitializeComponent because views created from XAML resolve
        // their view models through App.Current.Services.
        Services = ConfigureServices();
        InitializeComponent();
    }

    /// <summary>
    /// Called at the start of the application. This method checks for an existing instance of the application using a mutex.
    /// If another instance is found, it forwards startup arguments to that instance and exits. Otherwise, it processes
    /// any custom URI parameters and starts the IPC server.
    /// </summary>
    /// <param name="e">StartupEventArgs containing information about the application startup.</param>
    protected override async void OnStartup(StartupEventArgs e)
    {
        // Make sure no other copy of the app is running
        _singleInstanceMutex = new Mutex(true, SINGLE_INSTANCE_MUTEX_NAME, out bool isCreated);

        // Mutex exists already, another instance is running send arguments and exit
        if (!isCreated)
        {
            // Get an instance of the IPC Client
            IAnotherInstancePipeClient anotherInstancePipeClient =
                Services.GetRequiredService<IAnotherInstancePipeClient>();

            // Bounds the hand-off to 15 seconds, so a running instance that does not answer cannot
            // keep this second process alive.
            CancellationTokenSource cts = new(TimeSpan.FromSeconds(15));

            // AsyncContext.Run blocks until the notification finishes, so Environment.Exit below
            // cannot end the process before the arguments are sent.
            AsyncContext.Run(async () => await anotherInstancePipeClient.NotifyStartupAsync(e, cts.Token));

            // Exit the application, the other instance will run
            Environment.Exit(0);
        }

        // Parse out the validated parameters making them available for the License service
        if (e.TryGetUriParameter(out string productName, out string productVersion))
        {
            // Get the startup parameters service and set the parameters
            ICustomUriStartupParametersService startupParametersService =
                Services.GetRequiredService<ICustomUriStartupParametersService>();

            // This is stored before the IPC server starts and before any window is created, so
            // consumers reading the parameters see them from the start.
            startupParametersService.SetParameters(
                new CustomUriStartupParameters(productName, productVersion));
        }

        // Start the IPC Server
        IIpcServer server = Services.GetRequiredService<IIpcServer>();
        // The server is started only by the instance that owns the mutex. A second instance exits
        // before reaching this line.
        await server.StartAsync();
    }

    /// <summary>
    ///     Stops the telemetry engine when the application exits.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnExit(ExitEventArgs e)
    {
        // GetService is used, not GetRequiredService, so exit still completes when no telemetry
        // engine is registered.
        ITelemetryEngine telemetryEngine = Services.GetService<ITelemetryEngine>();
        telemetryEngine?.Stop();
        base.OnExit(e);
    }

    /// <summary>
    ///     Gets the Application as <see cref="App" />
    /// </summary>
    public static new App Current => (App)Application.Current;

    /// <summary>
    ///     Gets the application services provider.
    /// </summary>
    public IServiceProvider Services { get; }

    /// <summary>
    ///     Configures and builds the service provider for dependency injection.
    /// </summary>
    /// <remarks>
    ///     This method is responsible for setting up the dependency injection container by registering various services,
    ///     view models, and configuration sections required for the application. It uses the default configuration from
    ///     "appsettings.json"
    ///     and a secondary configuration from "appSettings.Local.json". It also includes options for enabling application
    ///     insights.
    /// </remarks>
    /// <returns>A configured <see cref="IServiceProvider" /> that can be used to resolve services throughout the application.</returns>
    private static IServiceProvider ConfigureServices()
    {
        ServiceCollection services = [];

        // Both JSON files are required, so a missing file throws here, while the App is being
        // constructed.
        IConfiguration configuration = GetConfiguration();
        services.AddSingleton(configuration);

        services.AddAssistantSettings(configuration);

        // Override the AutoUpdateSettings with the local Development configuration
        // This is for development purposes when running out of the dev environment only, it simulates an auto update request
        IConfiguration localConfiguration = GetLocalConfiguration();

        // This is applied after AddAssistantSettings so the local section can replace the
        // AutoUpgradeSettings registered from the main configuration.
        services.OverrideConfigurationSection<AutoUpgradeSettings>(
            localConfiguration,
            "AutoUpgradeSettings");

        services.AddApplicationInsights(configuration);

        // Register the Startup Uri Service
        services.AddSingleton<ICustomUriStartupParametersService, CustomUriStartupParametersService>();

        // Register View models and services
        services.AddTransient<MainWindowViewModel>();
        services.AddTransient<AutoUpgradeViewModel>();
        services.AddTransient<AvailableProductsViewModel>();
        services.AddTransient<InstalledProductsViewModel>();
        services.AddTransient<AvailableProductGroupViewModel>();
        services.AddTransient<InstalledProductViewModel>();
        // ThemeSelectionModel, PopupViewModel and PersonalAccessTokenViewModel are singletons, so
        // their state is shared across every view that resolves them. The other view models are
        // transient and start fresh on each resolve.
        services.AddSingleton<ThemeSelectionModel>();
        services.AddTransient<ChangeLicenseModePopupViewModel>();
        services.AddTransient<ChangeLevelPopupViewModel>();
        services.AddTransient<AuthenticationViewModel>();
        services.AddSingleton<PopupViewModel>();
        services.AddSingleton<PersonalAccessTokenViewModel>();
        services.AddTransient<ProxySettingsViewModel>();

        services.AddViewModelsStateInitializers();

        services.AddTransient(typeof(IPublisher<>), typeof(Publisher<>));
        // This instance is created here, once, and shared by every consumer.
        services.AddSingleton<IUserInfoObservableService>(new UserInfoObservableService());
        services.AddSingleton<IProductViewModelFactory, ProductViewModelFactory>();

        services
            .AddAssistantInfrastructureServices()
            .AddAssistantAutoUpgrade()
            .AddAssistantMessaging()
            .AddAuth()
            .AddInstallerCommunication(
                ipcServerConfiguration =>
                {
                    // Binding fails with an exception if the IpcServerSettings section is missing,
                    // because ipcServerSettings is then null.
                    IpcServerSettings ipcServerSettings = configuration
                        .GetSection(nameof(IpcServerSettings))
                        .Get<IpcServerSettings>();

                    ipcServerConfiguration.PipeName = ipcServerSettings.PipeName;
                })
            .AddZenlelixAssistantInternalCommunicationClient(ipcClientConfiguration =>
            {
                IpcServerSettings ipcServerSettings = configuration
                    .GetSection(nameof(IpcServerSettings))
                    .Get<IpcServerSettings>();

                // The client shares the server's pipe name, so a second instance reaches the pipe
                // the first instance is listening on.
                ipcClientConfiguration.PipeName = ipcServerSettings.PipeName;
                // The client only forwards startup arguments once and then the process exits, so
                // it does not try to reconnect.
                ipcClientConfiguration.AutoReconnect = false;
            });

        services.AddSingleton<RuntimeSettings.IRuntimeSettingsService, RuntimeSettingsService>();

        ApplicationTelemetryConfiguration telemetryConfiguration = configuration
            .GetSection(nameof(ApplicationTelemetryConfiguration)).Get<ApplicationTelemetryConfiguration>();

        // A missing ApplicationTelemetryConfiguration section yields null, which falls back to
        // Serilog configured from the main configuration.
        if (telemetryConfiguration != null && telemetryConfiguration.IsApplicationInsightsLoggingEnabled)
            services.AddApplicationInsightsSerilog(telemetryConfiguration);
        else
            // Add Serilog Rolling File Logging if using the App Insights Logging do not add
            services.AddSerilog(new LoggerConfiguration()
                .ReadFrom.Configuration(configuration)
                .Enrich.FromLogContext());

        services.AddTransient(typeof(IStateMachineTracker<,>), typeof(StateMachineTracker<,>));

        // For communicating between instances of the app should the user try to click the icon again
        services.AddSingleton<IAnotherInstancePipeClient, AnotherInstancePipeClient>();
        services.AddSingleton<IApplicationShutdownService, ApplicationShutdownService>();
        return services.BuildServiceProvider();
    }

    /// <summary>
    ///     Gets the application configuration from the standard appsettings.json and appsettings.Production.json files.
    /// </summary>
    /// <returns>
    ///     <see cref="IConfiguration" />
    /// </returns>
    private static IConfiguration GetConfiguration()
    {
        // appsettings.Production.json is added last, so its keys override matching keys in
        // appsettings.json.
        return new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json")
            .AddJsonFile("appsettings.Production.json")
            .Build();
    }

    /// <summary>
    ///     Used to combine local configuration for development or testing purposes
    /// </summary>
    private static IConfiguration GetLocalConfiguration()
    {
        // The file is optional, so development overrides apply only when it exists next to
        // Paths.BasePath.
        string location = Path.Combine(Paths.BasePath, "appSettings.Local.json");

        return new ConfigurationBuilder()
            .AddJsonFile(location, optional: true)
            .Build();
    }
}
