/*
 * Starts the installer as a hosted console process. It reads three required positional arguments
 * (connection id, user name, user email) and an optional proxy URI. It then builds a generic host
 * with settings from appsettings.json, logging, a global HTTP proxy, installer services, an IPC
 * client, and one subscriber per incoming message type. After the build it tags telemetry with the
 * user, connects the IPC client with the connection id, and blocks in Run until a subscriber asks
 * for a planned shutdown.
 */
using System.Globalization;
using ZENLELIX.Core.InterProcessCommunication.Configuration;
using ZENLELIX.Core.InterProcessCommunication.Extensions;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.Infrastructure;
using ZENLELIX.Core.Infrastructure.Extensions;
using ZENLELIX.Core.Infrastructure.Monitoring;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Native.Extensions.DependencyInjection;
using ZENLELIX.Installer.Services;
using ZENLELIX.Installer.Services.Extensions.DependencyInjection;
using ZENLELIX.Installer.Services.Proxy;
using ZENLELIX.Installer.Settings;
using ZENLELIX.Installer.Settings.Extensions.DependencyInjection;
using ZENLELIX.Installer.Subscribers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;

internal class Program
{
    private static async Task Main(string[] args)
    {
        // With fewer than three arguments the process exits with code 1 before any host or log
        // file exists; arguments past the fourth are ignored.
        if (args.Length < 3)
        {
            Console.WriteLine("Arguments [connectionId] [userName] [userEmail] needs to be specified.");
            Environment.Exit(1);
        }
        var connectionId = args[0];
        var userName = args[1];
        var userEmail = args[2];
        // With exactly three arguments the proxy is null, and that null is what ProxySettings.Uri
        // receives below.
        var proxy = args.Length > 3 ? args[3] : null;

        var builder = Host.CreateApplicationBuilder(args);

        // Add Configurations
        var configuration = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json")
            .Build();

        builder.Services.AddSingleton(configuration);

        // Add Telemetry
        builder.Services.AddApplicationInsights(configuration);
        // Get yields null when the section is absent; the property pattern treats null as
        // disabled, so the file sink below is used instead.
        var telemetryConfiguration = configuration.GetSection(nameof(ApplicationTelemetryConfiguration)).Get<ApplicationTelemetryConfiguration>();
        if (telemetryConfiguration is { IsApplicationInsightsLoggingEnabled: true })
        {
            builder.Services.AddApplicationInsightsSerilog(telemetryConfiguration);
        }
        else
        {
            // The file name carries the connection id and the local start time down to
            // milliseconds, so each run writes its own log; files roll at 10485760 bytes (10 MiB),
            // at most 31 are kept, and files older than 30 days are dropped.
            builder.Services.AddSerilog(new LoggerConfiguration().WriteTo
                .File(Path.Combine(Paths.BasePath, "Logs", $"Installer-{connectionId}_{DateTime.Now:yyyy-MM-dd-HH-mm-ss-fff}.txt"),
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    formatProvider: CultureInfo.InvariantCulture,
                    fileSizeLimitBytes: 10485760,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 31,
                    retainedFileTimeLimit: TimeSpan.FromDays(30))
                .Enrich.FromLogContext());
        }

        // Add Proxy
        builder.Services.Configure<ProxySettings>(c => c.Uri = proxy);
        builder.Services.AddGlobalHttpProxy<ProxySettingsProvider>();

        // Add Services
        builder.Services.AddZenlelixInstallerInfrastructureServices();
        builder.Services.AddZenlelixInstallerNative();
        builder.Services.AddZenlelixInstallerSettings(configuration);

        // Add IPC
        builder.Services.AddIpcClient(ipcClientConfiguration =>
        { 
            // The IpcClientSettings section must exist: if it is missing, Get returns null and
            // reading PipeName on the next line throws.
            var ipcClientSettings = configuration.GetSection(nameof(IpcClientSettings)).Get<IpcClientSettings>();
            ipcClientConfiguration.PipeName = ipcClientSettings!.PipeName;
            ipcClientConfiguration.ReconnectIntervalMs = ipcClientSettings.ReconnectIntervalMs;
        });


        // Each subscriber is paired with the message type it handles; the three start handlers
        // each end with a planned shutdown, so one such request finishes the process.
        builder.Services.AddIpcSubscriber<StartInstallationNotificationSubscriber, ZENLELIX.Assistant.Messages.StartInstallationNotification>();
        builder.Services.AddIpcSubscriber<StartUninstallationNotificationSubscriber, ZENLELIX.Assistant.Messages.StartUninstallationNotification>();
        builder.Services.AddIpcSubscriber<StartUpdateNotificationSubscriber, ZENLELIX.Assistant.Messages.StartUpdateNotification>();
        builder.Services.AddIpcSubscriber<GetStatusNotificationSubscriber, ZENLELIX.Assistant.Messages.GetStatusNotification>();


        // Both are singletons, so the subscribers and ShutDownManager share one state object; the
        // exit handler reads what the subscribers write.
        builder.Services.AddSingleton<IShutDownManager, ShutDownManager>();
        builder.Services.AddSingleton<IStateManager, StateManager>();

        var host = builder.Build();

        ClientAwareTelemetry.Instance.SetClient(userName, userEmail);
        // The IPC connection is awaited before Run starts the host.
        await host.Services.GetRequiredService<IIpcClient>().ConnectAsync(connectionId);

        host.Services.GetRequiredService<ILogger<Program>>().LogInformation("Starting ZENLELIX.Installer connectionId with args: " + String.Join(',', args));
        // Run blocks until StopApplication is called, as ShutDownManager.ShutdownPlanned does, or
        // until the process is told to stop.
        host.Run();
    }
}
