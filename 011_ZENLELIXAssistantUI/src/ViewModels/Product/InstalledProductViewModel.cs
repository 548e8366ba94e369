/*
 * Presents one installed product and drives its uninstall, update, launch, license and level
 * changes through a Stateless state machine whose current state is mirrored into the observable
 * State property. Commands and installer progress messages from the messenger both act on the
 * machine by firing triggers. Entry actions run the matching operation: the installer service, the
 * launcher, or swapping in the upgraded product. Failures and completions fire further triggers.
 * While another installer process runs for the same product name and major version, the product
 * sits in Blocked. Unblock returns it to the state it was blocked from, which is recorded in
 * _previousState on each transition.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.Services.ZenlelixProducts.Launching;
using ZENLELIX.Assistant.Services.Licensing;
using ZENLELIX.Assistant.Services.Licensing.FilePaths;
using ZENLELIX.Assistant.Services.Licensing.Entities;
using ZENLELIX.Assistant.Services.ProductInstallation;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.Messages;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.UI.Services.Entities;
using ZENLELIX.Assistant.UI.States;
using ZENLELIX.Assistant.UI.States.Product;
using ZENLELIX.Assistant.UI.ViewModels;
using ZENLELIX.Assistant.UI.ViewModels.Popup;
using ZENLELIX.Assistant.UI.ViewModels.Popup.Content;
using System.Linq;
using System.Threading.Tasks;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using Stateless;

namespace ZENLELIX.Assistant.UI.ViewModels.Product;

public partial class InstalledProductViewModel : ProductViewModelBase
{
    private readonly ILogger<InstalledProductViewModel> _logger;
    private readonly IProductInstallerService _productInstallerService;
    private readonly IPublisher<InstalledProductRemoved> _productRemovedPublisher;
    private readonly IPublisher<InstalledProductSelected> _installedProductSelectedPublisher;
    /// <summary>
    /// Consulted whenever Product changes, to find custom URI startup parameters for this product's
    /// name and version.
    /// </summary>
    private readonly ICustomUriStartupParametersService _customUriStartupParametersService;
    private readonly IProductLauncher _productLauncher;
    private readonly IProductLicenseService _licenseService;
    private readonly IProductLevelService _levelService;
    private readonly IProductLevelPathService _productLevelPathService;
    private readonly IProductLicensePathService _productLicensePathService;

    /// <summary>
    /// Shared popup host; both the license-mode and level popups are shown through its ShowAsync.
    /// </summary>
    [ObservableProperty]
    private PopupViewModel _popupViewModel;

    [ObservableProperty]
    private ChangeLicenseModePopupViewModel _changeLicenseModePopupViewModel;

    [ObservableProperty]
    private ChangeLevelPopupViewModel _changeLevelPopupViewModel;

    /// <summary>
    /// Every command predicate and CanUpdate depend on the machine's current state, so each State
    /// change re-raises CanUpdate and makes every command re-query CanExecute.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(CanUpdate))]
    [NotifyCanExecuteChangedFor(nameof(RemoveCommand))]
    [NotifyCanExecuteChangedFor(nameof(UpdateCommand))]
    [NotifyCanExecuteChangedFor(nameof(UninstallCommand))]
    [NotifyCanExecuteChangedFor(nameof(LaunchCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeUserLicenseModeCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeCommonLicenseModeCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeUserLevelCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeCommonLevelCommand))]

    [ObservableProperty]
    private InstalledProductState _state;

    /// <summary>
    /// UpdateCommand is re-queried only when the service instance itself is reassigned, because
    /// CanInstall is part of its predicate.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(UpdateCommand))]
    private IUserInfoObservableService _userInfoService;

    /// <summary>
    /// Source state of the most recent transition. The Blocked Unblock guards use it to choose the
    /// return state, and IsCompleted uses it to treat "blocked after uninstall" as finished.
    /// </summary>
    private InstalledProductState _previousState;

    private readonly StateMachine<InstalledProductState, InstalledProductTrigger> _stateMachine;

    /// <summary>
    /// True only if the Update trigger is permitted in the current state and the product offers a
    /// minor upgrade. For example, in Installed with HasMinorUpgrades false it is false, and so is
    /// UpdateCommand's predicate.
    /// </summary>
    public bool CanUpdate => _stateMachine.CanFire(InstalledProductTrigger.Update) && Product.HasMinorUpgrades;

    /// <summary>
    /// Process ids link installer messages to this product. For a product with Id "abc", uninstall
    /// uses "uninstall-abc" and update uses "update-abc".
    /// </summary>
    private string _uninstallationProcessId => "uninstall-" + Product.Id;

    private string _updateProcessId => "update-" + Product.Id;   

    public IAsyncRelayCommand UninstallCommand { get; } 

    public IRelayCommand RemoveCommand { get; }

    public IRelayCommand LaunchCommand { get; }

    public IAsyncRelayCommand ChangeUserLicenseModeCommand { get; }

    public IAsyncRelayCommand ChangeCommonLicenseModeCommand { get; }

    public IAsyncRelayCommand ChangeUserLevelCommand { get; }

    public IAsyncRelayCommand ChangeCommonLevelCommand { get; }

    public IAsyncRelayCommand UpdateCommand { get; }

    public InstalledProductViewModel(
        IProductInstallerService productInstallerService,
        ILogger<InstalledProductViewModel> logger,
        IPublisher<InstalledProductRemoved> productRemovedPublisher,
        IPublisher<ProductStateChanged> productStateChangedPublisher,
        IProductLauncher productLauncher,
        PopupViewModel popupViewModel,
        ChangeLicenseModePopupViewModel changeLicenseModePopupViewModel,
        ChangeLevelPopupViewModel changeLevelPopupViewModel,
        IProductLicenseService licenseService,
        IProductLevelService levelService,
        IStateInitializer<InstalledProductState> stateInitializer,
        IStateMachineTracker<InstalledProductState, InstalledProductTrigger>? stateMachineTracker,
        ITelemetryEngine telemetryEngine,
        IPublisher<InstalledProductSelected> installedProductSelectedPublisher,
        ICustomUriStartupParametersService customUriStartupParametersService,
        IUserInfoObservableService userInfoService,
        IProductLevelPathService productLevelPathService,
        IProductLicensePathService productLicensePathService
    )
    {
        _logger = logger;
        _productInstallerService = productInstallerService;
        _productRemovedPublisher = productRemovedPublisher;
        _productLauncher = productLauncher;
        _popupViewModel = popupViewModel;
        _licenseService = licenseService;
        _levelService = levelService;
        _installedProductSelectedPublisher = installedProductSelectedPublisher;
        _customUriStartupParametersService = customUriStartupParametersService;
        _userInfoService = userInfoService;
        _changeLicenseModePopupViewModel = changeLicenseModePopupViewModel;
        _changeLevelPopupViewModel = changeLevelPopupViewModel;
        _productLevelPathService = productLevelPathService;
        _productLicensePathService = productLicensePathService;

        // The machine starts in whatever state the initializer supplies rather than always in
        // Installed.
        _state = stateInitializer.InitialState;

        _stateMachine = new StateMachine<InstalledProductState, InstalledProductTrigger>(_state); 
        // The tracker is optional; when null, the machine is simply not tracked.
        stateMachineTracker?.Track(_stateMachine);

        // Runs on every transition. It copies the destination into State so bindings and command
        // predicates refresh, records the source for the Unblock guards, and announces the change.
        _stateMachine.OnTransitioned(async (transition) =>
        {
            State = transition.Destination;
            _previousState = transition.Source;
            await productStateChangedPublisher.PublishAsync(new ProductStateChanged());
        });

        // Installed is the resting state. The Continue triggers enter Uninstalling or Updating
        // without running the entry operation; they are fired when a ProcessStarted message
        // carries this product's own process id, so the installer is not called a second time.
        _stateMachine.Configure(InstalledProductState.Installed)
            .Permit(InstalledProductTrigger.Block, InstalledProductState.Blocked)
            .Permit(InstalledProductTrigger.Uninstall, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.ContinueUninstallation, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.Launch, InstalledProductState.Launching)
            .Permit(InstalledProductTrigger.Update, InstalledProductState.Updating)
            .Permit(InstalledProductTrigger.ContinueUpdate, InstalledProductState.Updating)
            .Permit(InstalledProductTrigger.StaredUpWithCustomUriParameters, InstalledProductState.StaredUpWithCustomUriParameters);


        // Behaves like Installed while the app was opened through a custom URI for this product.
        // Reentry lets repeated custom URI messages be accepted, and the Reset trigger returns to
        // Installed.
        _stateMachine.Configure(InstalledProductState.StaredUpWithCustomUriParameters)
            .Permit(InstalledProductTrigger.Block, InstalledProductState.Blocked)
            .Permit(InstalledProductTrigger.Uninstall, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.ContinueUninstallation, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.Launch, InstalledProductState.Launching)
            .Permit(InstalledProductTrigger.Update, InstalledProductState.Updating)
            .Permit(InstalledProductTrigger.ContinueUpdate, InstalledProductState.Updating)
            .Permit(InstalledProductTrigger.ResetStaredUpWithCustomUriParameters, InstalledProductState.Installed)
            .PermitReentry(InstalledProductTrigger.StaredUpWithCustomUriParameters);


        // After a failed launch, only block, uninstall or another launch attempt are allowed;
        // update is not offered from here.
        _stateMachine.Configure(InstalledProductState.FailedToLaunch)
            .Permit(InstalledProductTrigger.Block, InstalledProductState.Blocked)
            .Permit(InstalledProductTrigger.Uninstall, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.Launch, InstalledProductState.Launching);

        // Launch runs synchronously only when entering through the Launch trigger, and it
        // immediately fires Launched or LaunchFailed. The telemetry OnEntry runs on every entry,
        // including an Unblock return into Launching.
        _stateMachine.Configure(InstalledProductState.Launching)
            .Permit(InstalledProductTrigger.Block, InstalledProductState.Blocked)
            .Permit(InstalledProductTrigger.LaunchFailed, InstalledProductState.FailedToLaunch)
            .Permit(InstalledProductTrigger.Launched, InstalledProductState.Installed)
            .Permit(InstalledProductTrigger.Update, InstalledProductState.Updating)
            .OnEntryFrom(InstalledProductTrigger.Launch, Launch)
            .OnEntry(() => telemetryEngine.TrackButtonClick("Launch", Product.ExtractTelemetryInfo()) );

        // Block is not permitted while uninstalling, so another process starting for the same
        // product cannot move it away. UninstallAsync runs only for the Uninstall trigger, not for
        // ContinueUninstallation.
        _stateMachine.Configure(InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.UninstallationFailed, InstalledProductState.FailedToUninstall)
            .Permit(InstalledProductTrigger.UninstallationSuccessful, InstalledProductState.Uninstalled)
            .OnEntryFromAsync(InstalledProductTrigger.Uninstall, UninstallAsync)
            .OnEntry(() => telemetryEngine.TrackButtonClick("Uninstall", Product.ExtractTelemetryInfo()));

        _stateMachine.Configure(InstalledProductState.FailedToUninstall)
            .Permit(InstalledProductTrigger.Block, InstalledProductState.Blocked)
            .Permit(InstalledProductTrigger.Uninstall, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.Update, InstalledProductState.Updating)
            .Permit(InstalledProductTrigger.Launch, InstalledProductState.Launching);

        // After uninstall, only Remove or Block are possible; Remove leads to the terminal Removed
        // state.
        _stateMachine.Configure(InstalledProductState.Uninstalled)
            .Permit(InstalledProductTrigger.Block, InstalledProductState.Blocked)
            .Permit(InstalledProductTrigger.Remove, InstalledProductState.Removed);

        // Removed permits no triggers. Entering it announces the removal with the product id so
        // the owner of this view model can drop it.
        _stateMachine.Configure(InstalledProductState.Removed)
            .OnEntry(() => _productRemovedPublisher.PublishAsync(new InstalledProductRemoved(Product.Id)));

        // Like Uninstalling, Updating has no Block transition. UpdateAsync runs only when entering
        // via Update, not via ContinueUpdate.
        _stateMachine.Configure(InstalledProductState.Updating)
            .Permit(InstalledProductTrigger.UpdateFailed, InstalledProductState.FailedToUpdate)
            .Permit(InstalledProductTrigger.UpdateSucessfull, InstalledProductState.Updated)
            .OnEntryFromAsync(InstalledProductTrigger.Update, UpdateAsync)
            .OnEntry(() => telemetryEngine.TrackButtonClick("Update", Product.ExtractTelemetryInfo()));

        _stateMachine.Configure(InstalledProductState.FailedToUpdate)
            .Permit(InstalledProductTrigger.Block, InstalledProductState.Blocked)
            .Permit(InstalledProductTrigger.Update, InstalledProductState.Updating)
            .Permit(InstalledProductTrigger.Uninstall, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.Launch, InstalledProductState.Launching);

        // Update is not permitted from Updated. Entering through UpdateSucessfull swaps Product to
        // the upgrade and rereads its level and license data.
        _stateMachine.Configure(InstalledProductState.Updated)
            .Permit(InstalledProductTrigger.Block, InstalledProductState.Blocked)
            .Permit(InstalledProductTrigger.Uninstall, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.ContinueUninstallation, InstalledProductState.Uninstalling)
            .Permit(InstalledProductTrigger.Launch, InstalledProductState.Launching)
            .OnEntryFromAsync(InstalledProductTrigger.UpdateSucessfull, AssignUpdatedProductAsync); 

        // Each Unblock guard compares _previousState with a different value, so at most one can
        // pass. For example, Installed, then Block, then Unblock goes back to Installed. If the
        // blocked-from state has no guard here, Unblock is not permitted.
        _stateMachine.Configure(InstalledProductState.Blocked)
            .PermitIf(InstalledProductTrigger.Unblock, InstalledProductState.StaredUpWithCustomUriParameters, () => _previousState == InstalledProductState.StaredUpWithCustomUriParameters)
            .PermitIf(InstalledProductTrigger.Unblock, InstalledProductState.Installed, () => _previousState == InstalledProductState.Installed)
            .PermitIf(InstalledProductTrigger.Unblock, InstalledProductState.FailedToLaunch, () => _previousState == InstalledProductState.FailedToLaunch)
            .PermitIf(InstalledProductTrigger.Unblock, InstalledProductState.Launching, () => _previousState == InstalledProductState.Launching)
            .PermitIf(InstalledProductTrigger.Unblock, InstalledProductState.FailedToUninstall, () => _previousState == InstalledProductState.FailedToUninstall)
            .PermitIf(InstalledProductTrigger.Unblock, InstalledProductState.Uninstalled, () => _previousState == InstalledProductState.Uninstalled)
            .PermitIf(InstalledProductTrigger.Unblock, InstalledProductState.FailedToUpdate, () => _previousState == InstalledProductState.FailedToUpdate)
            .PermitIf(InstalledProductTrigger.Unblock, InstalledProductState.Updated, () => _previousState == InstalledProductState.Updated);

        // Activation is started without being awaited, so the constructor does not wait for it.
        _ = _stateMachine.ActivateAsync();

        UninstallCommand = new AsyncRelayCommand(
            async () => await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.Uninstall),
            () => _stateMachine.CanFire(InstalledProductTrigger.Uninstall));

        // Remove is permitted only from Uninstalled.
        RemoveCommand = new RelayCommand(
            () => _stateMachine.TryChangeState(InstalledProductTrigger.Remove),
            () => _stateMachine.CanFire(InstalledProductTrigger.Remove));

        // Launch also needs a non-empty executable name and registry path, because both are passed
        // to the launcher.
        LaunchCommand = new RelayCommand(
            () => _stateMachine.TryChangeState(InstalledProductTrigger.Launch),
            () => _stateMachine.CanFire(InstalledProductTrigger.Launch) && !string.IsNullOrEmpty(Product.ExecutableName)
                                                                              && !string.IsNullOrEmpty(Product.RegistryPath));

        // The license and level commands are available only while neither an uninstall nor an
        // update is in progress.
        ChangeUserLicenseModeCommand = new AsyncRelayCommand(
            async () => await ChangeLicenseTypeAsync(ChangeLicenseFor.User),
            () => IsIdle());

        ChangeCommonLicenseModeCommand = new AsyncRelayCommand(
            async () => await ChangeLicenseTypeAsync(ChangeLicenseFor.Common),
            () => IsIdle());

        // Level changes also require at least one available level to choose from.
        ChangeUserLevelCommand = new AsyncRelayCommand(
            async () => await ChangeLevelAsync(ChangeLevelFor.User),
            () => IsIdle() && Product.AvailableLevels.Any());

        ChangeCommonLevelCommand = new AsyncRelayCommand(
            async () => await ChangeLevelAsync(ChangeLevelFor.Common),
            () => IsIdle() && Product.AvailableLevels.Any());

        // Update requires that the current user can install and that CanUpdate holds.
        UpdateCommand = new AsyncRelayCommand(
            async () => await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.Update),
            () => _userInfoService.CanInstall && CanUpdate);

        // The messenger holds this recipient weakly, so these handlers do not keep the view model
        // alive. A process with this product's own uninstall or update id moves the machine into
        // the running state without re-invoking the installer. Any other process for the same name
        // and major version blocks this product.
        WeakReferenceMessenger.Default.Register<ProcessStarted>(this, async (recipient, message) =>
        {
            if (message.InstallationProcessId == _uninstallationProcessId)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.ContinueUninstallation);
            }
            else if (message.InstallationProcessId == _updateProcessId)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.ContinueUpdate);
            }
            else if (message.ProductName == Product.Name && message.MajorVersion == Product.MajorVersion)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.Block);
            }
        });

        // Completion of this product's own uninstall or update fires the success trigger.
        // Completion of another process for the same product releases the block.
        WeakReferenceMessenger.Default.Register<ProcessCompleted>(this, async (r, message) =>
        {
            if (message.InstallationProcessId == _uninstallationProcessId)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.UninstallationSuccessful);
            }
            else if (message.InstallationProcessId == _updateProcessId)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.UpdateSucessfull);
            }
            else if (message.ProductName == Product.Name && message.MajorVersion == Product.MajorVersion)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.Unblock);
            }
        });

        // A failed uninstall or update of this product fires the matching failure trigger. Another
        // process for the same product failing releases the block, just as its completion does.
        WeakReferenceMessenger.Default.Register<ProcessFailed>(this, async (r, message) =>
        {
            if (message.InstallationProcessId == _uninstallationProcessId)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.UninstallationFailed);
            }

            if (message.InstallationProcessId == _updateProcessId)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.UpdateFailed);
            }
            else if (message.ProductName == Product.Name && message.MajorVersion == Product.MajorVersion)
            {
                await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.Unblock);
            }
        });

        // The product is selected only when both version and name match and the machine accepts
        // the custom URI trigger. In every other case it tries to fall back from the custom URI
        // state to Installed.
        WeakReferenceMessenger.Default.Register<AnotherInstanceStartedUpWithCustomUriParameters>(this, async (r, message) =>
        {
            if (Product.Version == message.ProductVersion
                && Product.Name == message.ProductName
                && _stateMachine.TryChangeState(InstalledProductTrigger.StaredUpWithCustomUriParameters))
            {
                await _installedProductSelectedPublisher.PublishAsync(new InstalledProductSelected(Product.Id));
            }
            else
            {
                _stateMachine.TryChangeState(InstalledProductTrigger.ResetStaredUpWithCustomUriParameters);
            }
        });
    }

    /// <summary>
    /// CanUpdate reads Product.HasMinorUpgrades, so it is re-raised whenever Product changes. If
    /// stored custom URI parameters exist for the new product and the machine accepts the trigger,
    /// the product is also announced as selected.
    /// </summary>
    protected override async void OnProductChanged()
    {
        base.OnPropertyChanged(nameof(CanUpdate));

        if (_customUriStartupParametersService.TryGetParameters(Product.Name, Product.Version, out CustomUriStartupParameters customUriStartupParameters)
            && _stateMachine.TryChangeState(InstalledProductTrigger.StaredUpWithCustomUriParameters))
        {
            await _installedProductSelectedPublisher.PublishAsync(new InstalledProductSelected(Product.Id));
        }
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the result is true for Uninstalled, or for Blocked when
    /// the block began from Uninstalled.
    /// </summary>
    public override bool IsCompleted()
    {
        return State == InstalledProductState.Uninstalled
            || State == InstalledProductState.Blocked && _previousState == InstalledProductState.Uninstalled;
    }

    /// <summary>
    /// The license and level command predicates use this check.
    /// </summary>
    public override bool IsIdle()
    {
        return State != InstalledProductState.Uninstalling && State != InstalledProductState.Updating;
    }

    /// <summary>
    /// Returns true only during Updating and only when the product's latest minor upgrade has the
    /// given id. A missing upgrade yields false.
    /// </summary>
    public bool IsUpdatingToProduct(string productId)
    {
        if (State == InstalledProductState.Updating)
        {
            return Product.LatestMinorUpgrade?.Id == productId;
        }

        return false;
    }

    /// <summary>
    /// Reads the user and common license files for this name and major version. The license service
    /// returns the applicable type, its source and both per-scope types, falling back to the
    /// default type. If the applicable key has no match among the available types, the key itself
    /// is shown as the description.
    /// </summary>
    public async Task RefreshProductLicenseData()
    {
        string commonLicenseFilePath = _productLicensePathService.GetCommonLicenseFilePath(Product.Name, Product.MajorVersion);
        string userLicenseFilePath = _productLicensePathService.GetUserLicenseFilePath(Product.Name, Product.MajorVersion);
        ProductLicenseInfo productLicenseInfo = await _licenseService.ReadProductLicenseAsync(userLicenseFilePath, commonLicenseFilePath, Product.DefaultLicenseType);

        Product.LicenseTypeKey = productLicenseInfo.ApplicableLicenseType;
        Product.LicenseTypeDescription = Product.AvailableLicenseTypes.FirstOrDefault(license => license.Key == Product.LicenseTypeKey)?.Description ?? Product.LicenseTypeKey;
        Product.LicenseSource = productLicenseInfo.ApplicableLicenseSource;
        Product.UserLicenseType = productLicenseInfo.UserLicenseType;
        Product.CommonLicenseType = productLicenseInfo.CommonLicenseType;
    }

    /// <summary>
    /// The common level path also depends on the registry path and the configured common level file
    /// location. As with licenses, an unmatched level key is used as its own description.
    /// </summary>
    public async Task RefreshProductLevelData()
    {
        string commonLevelFilePath = _productLevelPathService.GetCommonLevelFilePath(Product.Name, Product.MajorVersion, Product.RegistryPath, Product.CommonLevelFileLocation);
        string userLevelFilePath = _productLevelPathService.GetUserLevelFilePath(Product.Name, Product.MajorVersion);
        ProductLevelInfo productLevelInfo = await _levelService.ReadProductLevelAsync(userLevelFilePath, commonLevelFilePath);

        Product.LevelKey = productLevelInfo.ApplicableLevel;
        Product.LevelDescription = Product.AvailableLevels.FirstOrDefault(level => level.Key == Product.LevelKey)?.Description ?? Product.LevelKey;
        Product.LevelSource = productLevelInfo.ApplicableLevelSource;
        Product.UserLevel = productLevelInfo.UserLevel;
        Product.CommonLevel = productLevelInfo.CommonLevel;
    }

    /// <summary>
    /// Lets the base class recognise installer messages belonging to this product's uninstall or
    /// update.
    /// </summary>
    protected override bool HasProcessId(string processId)
    {
        return _uninstallationProcessId == processId || _updateProcessId == processId;
    }

    /// <summary>
    /// Entry action for the Uninstall trigger. A failed result moves straight to FailedToUninstall.
    /// On success nothing fires here; the ProcessCompleted handler matching the uninstall id moves
    /// the machine to Uninstalled.
    /// </summary>
    private async Task UninstallAsync()
    {
        InstallationProgress.Reset();

        var installationResult = await _productInstallerService.UninstallAsync(
            _uninstallationProcessId,
            Product.Id, 
            Product.Name,
            Product.MajorVersion,
            Product.InstallerDownloadPath,
            Product.ContentLength);

        if (installationResult.IsFailed)
        {
            _ = _stateMachine.TryChangeState(InstalledProductTrigger.UninstallationFailed);
        }
    }

    /// <summary>
    /// Entry action for the Update trigger; progress is reset before anything else.
    /// </summary>
    private async Task UpdateAsync()
    {
        InstallationProgress.Reset();

        // Without an upgrade target, the update fails at once and the installer is not called.
        if (Product.LatestMinorUpgrade is null)
        {
            await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.UpdateFailed);
            return;
        }

        // The common license type and common level carry over only if the upgrade offers the same
        // key; otherwise null is passed. For example, a common license type absent from the
        // upgrade's list is sent as null. Success is reported later through ProcessCompleted with
        // the update id.
        var installationResult = await _productInstallerService.UpdateAsync(
            _updateProcessId,
            Product.LatestMinorUpgrade.Id,
            Product.LatestMinorUpgrade.Name,
            Product.LatestMinorUpgrade.MajorVersion,
            Product.LatestMinorUpgrade.InstallerDownloadPath,
            Product.LatestMinorUpgrade.ContentLength,
            Product.LatestMinorUpgrade.AvailableLicenseTypes.FirstOrDefault(x => x.Key == Product.CommonLicenseType)?.Key,
            Product.LatestMinorUpgrade.CommonLicenseFilePath,
            Product.LatestMinorUpgrade.AvailableLevels.FirstOrDefault(x => x.Key == Product.CommonLevel)?.Key,
            Product.LatestMinorUpgrade.CommonLevelFilePath);

        if (installationResult.IsFailed)
        {
            await _stateMachine.TryChangeStateAsync(InstalledProductTrigger.UpdateFailed);
        }
    }

    /// <summary>
    /// Entry action for Launch. The launcher's result decides between returning to Installed and
    /// moving to FailedToLaunch, so Launching is only passed through.
    /// </summary>
    private void Launch()
    {
        if (_productLauncher.LaunchProduct(Product.ExecutableName, Product.RegistryPath).IsSuccess)
        {
            _ = _stateMachine.TryChangeState(InstalledProductTrigger.Launched);
        }
        else
        {
            _ = _stateMachine.TryChangeState(InstalledProductTrigger.LaunchFailed);
        }
    }

    /// <summary>
    /// The target scope picks both the current mode and its file path, user or common. These values
    /// are assumed non-null here. Data is reread from disk only if the popup reports an actual
    /// change.
    /// </summary>
    private async Task ChangeLicenseTypeAsync(ChangeLicenseFor changeLicenseFor)
    {
        string currentLicenseMode = changeLicenseFor == ChangeLicenseFor.User ?
            Product.UserLicenseType! :
            Product.CommonLicenseType!;

        string currentLicenseFilePath = changeLicenseFor == ChangeLicenseFor.User ?
            Product.UserLicenseFilePath! :
            Product.CommonLicenseFilePath!;

        ChangeLicenseModePopupOutput result = await PopupViewModel.ShowAsync(
            ChangeLicenseModePopupViewModel,
            new ChangeLicenseModePopupInput(
                Product.Name,
                Product.MajorVersion,
                currentLicenseMode,
                currentLicenseFilePath,
                Product.AvailableLicenseTypes,
                changeLicenseFor));

        if (result.LicenseModeChanged)
        {
            await RefreshProductLicenseData();
        }
    }

    /// <summary>
    /// Mirrors ChangeLicenseTypeAsync for levels. The popup also receives the registry path and the
    /// common level file location, because the common level path depends on them.
    /// </summary>
    private async Task ChangeLevelAsync(ChangeLevelFor changeLevelFor)
    {
        string currentLevelMode = changeLevelFor == ChangeLevelFor.User ?
            Product.UserLevel! :
            Product.CommonLevel!;

        string currentLevelFilePath = changeLevelFor == ChangeLevelFor.User ?
            Product.UserLevelFilePath! :
            Product.CommonLevelFilePath!;

        ChangeLevelPopupOutput result = await PopupViewModel.ShowAsync(
            ChangeLevelPopupViewModel,
            new ChangeLevelPopupInput(
                Product.Name,
                Product.MajorVersion,
                Product.RegistryPath,
                currentLevelMode,
                currentLevelFilePath,
                Product.AvailableLevels,
                Product.CommonLevelFileLocation,
                changeLevelFor));

        if (result.LevelChanged)
        {
            await RefreshProductLevelData();
        }
    }

    /// <summary>
    /// Entry action for UpdateSucessfull. The upgrade replaces Product only when one exists; level
    /// and license data are then reread for whichever product is current.
    /// </summary>
    private async Task AssignUpdatedProductAsync()
    {
        if (Product.LatestMinorUpgrade is not null)
        {
            Product = Product.LatestMinorUpgrade;
        }

        await RefreshProductLevelData();
        await RefreshProductLicenseData();
    }
}
