/*
 * Runs the main window through a Stateless state machine over the Authentication, AutoUpgrade,
 * Running, SettingsEditing and ProxySettingsEditing states, and copies each transition into the
 * bindable State property. Entering Authentication or AutoUpgrade publishes a request for other
 * components to act on. Messages from WeakReferenceMessenger then fire the triggers that move the
 * machine on, such as user authenticated, upgrade completed, and proxy editing started or ended.
 * The logout and settings commands fire triggers and are enabled through CanFire. Refresh either
 * routes to AutoUpgrade or reloads both product lists.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ZENLELIX.Assistant.Auth.Interfaces;
using ZENLELIX.Assistant.AutoUpgrade;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.RuntimeSettings;
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.Models;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.UI.Services.Entities;
using ZENLELIX.Assistant.UI.States;
using ZENLELIX.Assistant.UI.States.Application;
using ZENLELIX.Assistant.UI.ViewModels.Products;
using ZENLELIX.Assistant.UI.ViewModels.PersonalAccessToken;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using FluentResults;
using Microsoft.Extensions.Options;
using Stateless;

namespace ZENLELIX.Assistant.UI.ViewModels;

public partial class MainWindowViewModel : ObservableObject
{
    [ObservableProperty] 
    private InstalledProductsViewModel _installedProductsViewModel;
    [ObservableProperty] 
    private AvailableProductsViewModel _availableProductsViewModel;

    [ObservableProperty]
    private bool _isInstalledProductsViewModelSelected = true;

    [ObservableProperty]
    private bool _isAvailableProductsViewModelSelected;

    [ObservableProperty] 
    private AutoUpgradeViewModel _startupAutoUpgradeViewModel;

    [ObservableProperty] 
    private AutoUpgradeViewModel _cardAutoUpgradeViewModel;

    [ObservableProperty] 
    private AuthenticationViewModel _authenticationViewModel;

    [ObservableProperty]
    private PersonalAccessTokenViewModel _personalAccessTokenViewModel;

    [ObservableProperty] 
    private ProxySettingsViewModel _proxySettingsViewModel;

    [ObservableProperty] private Version? _applicationVersion;

    [ObservableProperty] 
    private ThemeSelectionModel _themes;

    [ObservableProperty] private string? _userName;

    [ObservableProperty]
    private string? _companyName;

    /// <summary>
    /// The logout and settings commands decide CanExecute from the machine's current state, so
    /// every State change re-queries all four commands.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LogoutCommand))]
    [NotifyCanExecuteChangedFor(nameof(RefreshCommand))]
    [NotifyCanExecuteChangedFor(nameof(OpenSettingsCommand))]
    [NotifyCanExecuteChangedFor(nameof(CloseSettingsCommand))]
    private ApplicationState _state;

    [ObservableProperty]
    private IUserInfoObservableService _userInfoService;

    public IAsyncRelayCommand LogoutCommand { get; }
    public IAsyncRelayCommand RefreshCommand { get; }
    public IAsyncRelayCommand OpenSettingsCommand { get; }
    public IAsyncRelayCommand CloseSettingsCommand { get; }

    /// <summary>
    /// Holds the application flow; State mirrors the machine's current state only through the
    /// OnTransitioned handler below.
    /// </summary>
    private StateMachine<ApplicationState, ApplicationTrigger> _stateMachine;

    public MainWindowViewModel(IAuthenticationService authenticationService,
        IClientAwareTelemetry clientAwareTelemetry,
        IStateMachineTracker<ApplicationState, ApplicationTrigger> stateMachineTracker,
        ITelemetryEngine telemetryEngine,
        IAutoUpgradeService autoUpgradeService,
        IStateInitializer<ApplicationState> stateInitializer,
        IPublisher<AuthenticationRequest> authenticationRequestPublisher,
        IPublisher<AutoUpgradeCheckRequest> autoUpgradeCheckRequestPublisher,
        IPublisher<ProxySettingsEditStart> proxySettingsEditStartPublisher,
        IOptions<AutoUpgradeSettings> autoUpgradeSettings,
        IIpcServer ipcServer,
        ICustomUriStartupParametersService customUriStartupParametersService,
        IUserInfoObservableService userInfoService,
        InstalledProductsViewModel installedProductsViewModel,
        AvailableProductsViewModel availableProductsViewModel,
        AutoUpgradeViewModel startupAutoUpgradeViewModel,
        AutoUpgradeViewModel cardAutoUpgradeViewModel,
        AuthenticationViewModel authenticationViewModel,
        ThemeSelectionModel themeSelectionModel,
        PersonalAccessTokenViewModel personalAccessTokenViewModel,
        ProxySettingsViewModel proxySettingsViewModel)
    {
        // The initial state is written to the backing field directly, so no PropertyChanged is
        // raised in the constructor. Creating the machine in a state does not run that state's
        // entry action.
        _stateMachine = new StateMachine<ApplicationState, ApplicationTrigger>(_state = stateInitializer.InitialState);

        _stateMachine.Configure(ApplicationState.Authentication)
            .OnEntryAsync(async () => { await authenticationRequestPublisher.PublishAsync(new AuthenticationRequest()); })
            .PermitIf(ApplicationTrigger.UserLoggedIn, ApplicationState.AutoUpgrade, () => !ipcServer.ConnectedClients.Any())
            .PermitIf(ApplicationTrigger.UserLoggedIn, ApplicationState.Running, () => ipcServer.ConnectedClients.Any())
            .Permit(ApplicationTrigger.ProxySettingsOpened, ApplicationState.ProxySettingsEditing);
        _stateMachine.Configure(ApplicationState.AutoUpgrade)
            .OnEntryAsync(async () => { await autoUpgradeCheckRequestPublisher.PublishAsync(new AutoUpgradeCheckRequest()); })
            .Permit(ApplicationTrigger.AutoUpgradeCompleted, ApplicationState.Running);
        _stateMachine.Configure(ApplicationState.Running)
            .Permit(ApplicationTrigger.UserLoggedOut, ApplicationState.Authentication)
            .Permit(ApplicationTrigger.SettingsOpened, ApplicationState.SettingsEditing)
            .Permit(ApplicationTrigger.UpgradeRequired, ApplicationState.AutoUpgrade);
        _stateMachine.Configure(ApplicationState.SettingsEditing)
            .Permit(ApplicationTrigger.UserLoggedOut, ApplicationState.Authentication)
            .Permit(ApplicationTrigger.SettingsClosed, ApplicationState.Running);

        // Closing proxy settings re-enters Authentication, which runs its entry action again and
        // publishes a fresh AuthenticationRequest.
        _stateMachine.Configure(ApplicationState.ProxySettingsEditing)
            .Permit(ApplicationTrigger.ProxySettingsClosed, ApplicationState.Authentication);
        
        // Triggers are fired from async message handlers that may run off the UI thread, so the
        // bound State is set through the dispatcher.
        _stateMachine.OnTransitioned(transition =>
            Application.Current.Dispatcher.Invoke(() => State = transition.Destination));


        _installedProductsViewModel = installedProductsViewModel;
        _availableProductsViewModel = availableProductsViewModel;
        _authenticationViewModel = authenticationViewModel;
        _themes = themeSelectionModel;
        _personalAccessTokenViewModel = personalAccessTokenViewModel;
        _startupAutoUpgradeViewModel = startupAutoUpgradeViewModel;
        // If the options value is null, both automatic install and automatic download default to
        // true.
        _startupAutoUpgradeViewModel.AutomaticUpgradeInstall = autoUpgradeSettings.Value?.AutomaticUpgradeInstall ?? true;
        _startupAutoUpgradeViewModel.AutomaticUpgradeDownload = autoUpgradeSettings.Value?.AutomaticUpgradeDownload ?? true;
 
        // just container does not resolve explicit parameters so we are setting state here  
        _startupAutoUpgradeViewModel.HandleAutoUpgradeCheckRequest = true;
       
        _cardAutoUpgradeViewModel = cardAutoUpgradeViewModel;
        // The card instance downloads upgrades automatically but never installs them on its own,
        // whatever the configured settings.
        _cardAutoUpgradeViewModel.AutomaticUpgradeInstall = false;
        _cardAutoUpgradeViewModel.AutomaticUpgradeDownload = true;
        _userInfoService = userInfoService;
        _proxySettingsViewModel = proxySettingsViewModel;

        // FireAsync throws if the trigger is not permitted in the current state, so CanExecute
        // guards it with the same trigger.
        LogoutCommand = new AsyncRelayCommand(
            async () => { await _stateMachine.FireAsync(ApplicationTrigger.UserLoggedOut); },
            () => _stateMachine.CanFire(ApplicationTrigger.UserLoggedOut));

        RefreshCommand = new AsyncRelayCommand(
            async () =>
            {
                var autoUpgradeResult = await autoUpgradeService.IsAutoUpgradeAvailableAsync();
                // The check counts only if it succeeded and asked for a download. A failed check,
                // or one with ShouldDownload false, falls through to a normal product refresh.
                if (autoUpgradeResult is { IsSuccess: true, Value.ShouldDownload: true })
                {
                    // Running permits UpgradeRequired, which enters AutoUpgrade and publishes an
                    // upgrade check request.
                    await _stateMachine.TryChangeStateAsync(ApplicationTrigger.UpgradeRequired);
                    return;
                }
                // Both refreshes start before either is awaited, so they run concurrently, and
                // WhenAll finishes only when both do.
                var refreshInstalledProductsRequest = _installedProductsViewModel.RefreshProductsCommand.ExecuteAsync(null);
                var refreshAvailableProductsRequest = _availableProductsViewModel.RefreshProductsCommand.ExecuteAsync(null);

                await Task.WhenAll(refreshInstalledProductsRequest, refreshAvailableProductsRequest);
            }, () => _installedProductsViewModel.RefreshProductsCommand.CanExecute(null) && _availableProductsViewModel.RefreshProductsCommand.CanExecute(null));

        OpenSettingsCommand = new AsyncRelayCommand(
            async () => { await _stateMachine.FireAsync(ApplicationTrigger.SettingsOpened); },
            () => _stateMachine.CanFire(ApplicationTrigger.SettingsOpened));

        CloseSettingsCommand = new AsyncRelayCommand(
            async () => { await _stateMachine.FireAsync(ApplicationTrigger.SettingsClosed); },
            () => _stateMachine.CanFire(ApplicationTrigger.SettingsClosed));

        // The child commands may raise CanExecuteChanged off the UI thread, so the re-notification
        // is marshalled to the dispatcher.
        _installedProductsViewModel.RefreshProductsCommand.CanExecuteChanged += (_, __) =>
            Application.Current.Dispatcher.Invoke(() => RefreshCommand.NotifyCanExecuteChanged());
        _availableProductsViewModel.RefreshProductsCommand.CanExecuteChanged += (_, __) =>
            Application.Current.Dispatcher.Invoke(() => RefreshCommand.NotifyCanExecuteChanged());

        WeakReferenceMessenger.Default.Register<ProductsOwnerChanged>(this, (recipient, message) =>
        {
            // The company shown in the header follows whichever products owner was announced most
            // recently.
            Application.Current.Dispatcher.Invoke(() => CompanyName = message.ProductsOwner.Company);
        });
        WeakReferenceMessenger.Default.Register<UserAuthenticated>(this, async (recipient, message) =>
        {
            // The user name is set before the trigger fires, so it is already in place when the
            // state moves on.
            Application.Current.Dispatcher.Invoke(() => UserName = message.UserName);
            // UserLoggedIn is configured only for Authentication, and the connected-client guards
            // decide where it leads.
            await _stateMachine.TryChangeStateAsync(ApplicationTrigger.UserLoggedIn);
        });
        WeakReferenceMessenger.Default.Register<AutoUpgradeCompleted>(this, async (recipient, message) =>
        {
            // AutoUpgradeCompleted is permitted only from AutoUpgrade and leads to Running.
            await _stateMachine.TryChangeStateAsync(ApplicationTrigger.AutoUpgradeCompleted);
        });

        WeakReferenceMessenger.Default.Register<ProxySettingsEditEnd>(this, async (recipient, message) =>
        {
            await _stateMachine.TryChangeStateAsync(ApplicationTrigger.ProxySettingsClosed);
        });

        WeakReferenceMessenger.Default.Register<ProxySettingsEditStart>(this, async (recipient, message) =>
        {
            // ProxySettingsOpened is configured only from Authentication, so proxy editing can
            // start only before login completes.
            await _stateMachine.TryChangeStateAsync(ApplicationTrigger.ProxySettingsOpened);
        });
        
        WeakReferenceMessenger.Default.Register<AnotherInstanceStartedUp>(this, (recipient, message) =>
        {
            // A second launch of the application brings the existing main window to the front.
            Application.Current.Dispatcher.Invoke(() => Application.Current.MainWindow.BringToFront());
        });

        WeakReferenceMessenger.Default.Register<AnotherInstanceStartedUpWithCustomUriParameters>(this, (recipient, message) =>
        {
            // The product name and version from the second launch's custom URI are stored through
            // the service.
            customUriStartupParametersService.SetParameters(new CustomUriStartupParameters(message.ProductName, message.ProductVersion));
        });
        
        WeakReferenceMessenger.Default.Register<AvailableProductSelected>(this, (recipient, message) =>
        {
            // Only the matching selection flag is set here; the other tab's flag is left
            // unchanged.
            IsAvailableProductsViewModelSelected = true;
        });
        
        WeakReferenceMessenger.Default.Register<InstalledProductSelected>(this, (recipient, message) =>
        {
            IsInstalledProductsViewModelSelected = true;
        });

        // If GetCurrentPackageVersion returns null, the version stays null instead of throwing.
        ApplicationVersion = autoUpgradeService.GetCurrentPackageVersion()?.ValueOrDefault;
    }
}
