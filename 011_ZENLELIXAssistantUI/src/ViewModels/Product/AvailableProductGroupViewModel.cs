/*
 * Presents a group of product versions that share a name and major version, and drives installing
 * and launching the selected version through a Stateless state machine. The commands and the
 * messenger handlers only fire triggers. Each transition copies its destination into the
 * observable State, stores its source in _unBlockState, and publishes ProductStateChanged. The
 * handlers also watch installation processes and registry changes to keep Products in sync. When
 * the list becomes empty, AvailableProductGroupRemoved is published.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Stateless;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using ZENLELIX.Assistant.Services.ZenlelixProducts.Launching;
using ZENLELIX.Assistant.Services.ProductInstallation;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.Models;
using ZENLELIX.Assistant.UI.Services.Entities;
using ZENLELIX.Assistant.UI.States;
using ZENLELIX.Assistant.UI.States.Product;
using Microsoft.Extensions.Logging;
using System.Windows;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.Messaging;
using FluentResults;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.UI.Messages;

namespace ZENLELIX.Assistant.UI.ViewModels.Product;

public partial class AvailableProductGroupViewModel : ProductViewModelBase
{
    #region Fields
    /// <summary>
    /// Holds the real state. State is only a bindable mirror of it, updated in OnTransitioned.
    /// </summary>
    private readonly StateMachine<AvailableProductState, AvailableProductTrigger> _stateMachine;

    /// <summary>
    /// Holds the source of the most recent transition. While in Blocked, this is the state that
    /// Block was fired from, because Block is the only way into Blocked. The Unblock guards and
    /// IsCompleted read it, and the RegistryChanged handler may overwrite it.
    /// </summary>
    private AvailableProductState _unBlockState;

    private readonly IProductInstallerService _productInstallerService;
    private readonly IPublisher<AvailableProductGroupRemoved> _productRemovedPublisher;
    private readonly IPublisher<AvailableProductSelected> _availableProductSelectedPublisher;
    private readonly IProductLauncher _productLauncher;
    private readonly ICustomUriStartupParametersService _customUriStartupParametersService;
    #endregion

    #region Commands
    public IAsyncRelayCommand InstallCommand { get; }
    public IRelayCommand RemoveCommand { get; }
    public IRelayCommand LaunchCommand { get; }
    #endregion

    #region Observable Properties

    /// <summary>
    /// InstallCommand's CanExecute reads CanInstall from this service, so replacing the service
    /// re-queries the command.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(InstallCommand))]
    private IUserInfoObservableService _userInfoService;

    [ObservableProperty]
    private string _majorVersion = string.Empty;

    [ObservableProperty]
    private string _productName = string.Empty;

    /// <summary>
    /// Command availability depends on the state, so every state change re-queries all three
    /// commands.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(InstallCommand))]
    [NotifyCanExecuteChangedFor(nameof(RemoveCommand))]
    [NotifyCanExecuteChangedFor(nameof(LaunchCommand))]
    private AvailableProductState _state;
    #endregion

    #region Public Properties
    /// <summary>
    /// Holds the versions in this group. The RegistryChanged handler and ConfirmInstallation add
    /// and remove entries, and an empty list leads to the group being removed.
    /// </summary>
    public ObservableCollection<ProductModel> Products { get; set; } = [];
    #endregion

    #region Constructor
    public AvailableProductGroupViewModel(IProductInstallerService productInstallerService,
                                          IPublisher<AvailableProductGroupRemoved> productRemovedPublisher,
                                          IPublisher<ProductStateChanged> productStateChangedPublisher,
                                          IProductLauncher productLauncher,
                                          IUserInfoObservableService userInfoService,
                                          IStateInitializer<AvailableProductState> stateInitializer,
                                          IStateMachineTracker<AvailableProductState, AvailableProductTrigger>? stateMachineTracker,
                                          ITelemetryEngine telemetryEngine,
                                          ICustomUriStartupParametersService customUriStartupParametersService,
                                          IPublisher<AvailableProductSelected> availableProductSelectedPublisher)
    {
        _productInstallerService = productInstallerService;
        _productRemovedPublisher = productRemovedPublisher;
        _productLauncher = productLauncher;
        _userInfoService = userInfoService;
        _customUriStartupParametersService = customUriStartupParametersService;
        _availableProductSelectedPublisher = availableProductSelectedPublisher;

        #region StateMachine

        // Writes the backing field rather than State, so the initial value raises no change
        // notification and matches the machine's starting state.
        _stateMachine = new StateMachine<AvailableProductState, AvailableProductTrigger>(_state = stateInitializer.InitialState);

        if (stateMachineTracker != null)
        {
            stateMachineTracker.Track(_stateMachine);
        }

        // Runs on every transition, including the StartedUpWithCustomUriParameters reentry, where
        // source and destination are equal. Example: Installed followed by Block leaves State as
        // Blocked and _unBlockState as Installed.
        _stateMachine.OnTransitioned(async transition =>
        {
            State = transition.Destination;
            _unBlockState = transition.Source;

            await productStateChangedPublisher.PublishAsync(new ProductStateChanged());
        });

        // Reentry lets repeated custom-URI requests be accepted while already in this state.
        // ResetStaredUpWithCustomUriParameters leads back to Available.
        _stateMachine.Configure(AvailableProductState.StartedUpWithCustomUriParameters)
                     .Permit(AvailableProductTrigger.Block, AvailableProductState.Blocked)
                     .Permit(AvailableProductTrigger.Install, AvailableProductState.Installing)
                     .Permit(AvailableProductTrigger.ContinueInstallation, AvailableProductState.Installing)
                     .Permit(AvailableProductTrigger.ResetStaredUpWithCustomUriParameters, AvailableProductState.Available)
                     .PermitReentry(AvailableProductTrigger.StaredUpWithCustomUriParameters);

        _stateMachine.Configure(AvailableProductState.Available)
                     .Permit(AvailableProductTrigger.Block, AvailableProductState.Blocked)
                     .Permit(AvailableProductTrigger.Install, AvailableProductState.Installing)
                     .Permit(AvailableProductTrigger.ContinueInstallation, AvailableProductState.Installing)
                     .Permit(AvailableProductTrigger.StaredUpWithCustomUriParameters, AvailableProductState.StartedUpWithCustomUriParameters);

        // Installing has no Block or Unblock permit, so only InstallationFailed or
        // InstallationSuccessful leave it. InstallAsync runs only when entering through Install.
        // ContinueInstallation enters without starting an installer but still records the
        // telemetry.
        _stateMachine.Configure(AvailableProductState.Installing)
                     .Permit(AvailableProductTrigger.InstallationFailed, AvailableProductState.FailedToInstall)
                     .Permit(AvailableProductTrigger.InstallationSuccessful, AvailableProductState.Installed)
                     .OnEntryFromAsync(AvailableProductTrigger.Install, InstallAsync)
                     .OnEntry(() => telemetryEngine.TrackButtonClick("Install", Product.ExtractTelemetryInfo()));

        // After a failure, Install may be fired again to retry.
        _stateMachine.Configure(AvailableProductState.FailedToInstall)
                     .Permit(AvailableProductTrigger.Block, AvailableProductState.Blocked)
                     .Permit(AvailableProductTrigger.Install, AvailableProductState.Installing);

        // ConfirmInstallation, used by RemoveCommand, returns to Available.
        _stateMachine.Configure(AvailableProductState.Installed)
                     .Permit(AvailableProductTrigger.Block, AvailableProductState.Blocked)
                     .Permit(AvailableProductTrigger.ConfirmInstallation, AvailableProductState.Available)
                     .Permit(AvailableProductTrigger.Launch, AvailableProductState.Launching);

        _stateMachine.Configure(AvailableProductState.FailedToLaunch)
                     .Permit(AvailableProductTrigger.Block, AvailableProductState.Blocked)
                     .Permit(AvailableProductTrigger.ConfirmInstallation, AvailableProductState.Available)
                     .Permit(AvailableProductTrigger.Launch, AvailableProductState.Launching);

        // Launch runs when entering through Launch and fires LaunchSuccessful, back to Installed,
        // or LaunchFailed, so Launching does not persist after Launch finishes.
        _stateMachine.Configure(AvailableProductState.Launching)
                     .Permit(AvailableProductTrigger.Block, AvailableProductState.Blocked)
                     .Permit(AvailableProductTrigger.LaunchFailed, AvailableProductState.FailedToLaunch)
                     .Permit(AvailableProductTrigger.LaunchSuccessful, AvailableProductState.Installed)
                     .OnEntryFrom(AvailableProductTrigger.Launch, Launch)
                     .OnEntry(() => telemetryEngine.TrackButtonClick("Launch", Product.ExtractTelemetryInfo()));

        // Unblock goes back to whichever of these six states Blocked was entered from.
        _stateMachine.Configure(AvailableProductState.Blocked)
                     .PermitIf(AvailableProductTrigger.Unblock, AvailableProductState.StartedUpWithCustomUriParameters, () => _unBlockState == AvailableProductState.StartedUpWithCustomUriParameters)
                     .PermitIf(AvailableProductTrigger.Unblock, AvailableProductState.Available, () => _unBlockState == AvailableProductState.Available)
                     .PermitIf(AvailableProductTrigger.Unblock, AvailableProductState.FailedToInstall, () => _unBlockState == AvailableProductState.FailedToInstall)
                     .PermitIf(AvailableProductTrigger.Unblock, AvailableProductState.Installed, () => _unBlockState == AvailableProductState.Installed)
                     .PermitIf(AvailableProductTrigger.Unblock, AvailableProductState.FailedToLaunch, () => _unBlockState == AvailableProductState.FailedToLaunch)
                     .PermitIf(AvailableProductTrigger.Unblock, AvailableProductState.Launching, () => _unBlockState == AvailableProductState.Launching);

        _stateMachine.ActivateAsync();
        #endregion

        #region Commands Configurations

        // Install is permitted only from Available, StartedUpWithCustomUriParameters and
        // FailedToInstall, and the user service must also allow installing.
        InstallCommand = new AsyncRelayCommand(async () => await _stateMachine.TryChangeStateAsync(AvailableProductTrigger.Install),
            () => _userInfoService.CanInstall && _stateMachine.CanFire(AvailableProductTrigger.Install));

        // Launch is offered only from Installed, although the machine also permits it from
        // FailedToLaunch. Both product values are required because Launch passes them with
        // null-forgiving operators.
        LaunchCommand = new RelayCommand(() => _stateMachine.TryChangeState(AvailableProductTrigger.Launch),
            () => State == AvailableProductState.Installed
                  && !string.IsNullOrEmpty(Product.ExecutableName)
                  && !string.IsNullOrEmpty(Product.RegistryPath));

        // ConfirmInstallation is permitted only from Installed and FailedToLaunch.
        RemoveCommand = new RelayCommand(ConfirmInstallation,
            () => _stateMachine.CanFire(AvailableProductTrigger.ConfirmInstallation));
        #endregion

        #region Handlers
        // A process id equal to the selected product's "install-{Id}" means its own installation
        // finished. Any other completed process for the same name and major version releases the
        // block set by ProcessStarted. Unblock is configured only from Blocked.
        WeakReferenceMessenger.Default.Register<ProcessCompleted>(this, (recipient, message) =>
        {

            if (HasProcessId(message.InstallationProcessId))
            {
                _stateMachine.TryChangeState(AvailableProductTrigger.InstallationSuccessful);
            }
            else if (Product != null && message.ProductName == Product.Name && message.MajorVersion == Product.MajorVersion)
            {
                _stateMachine.TryChangeState(AvailableProductTrigger.Unblock);
            }
        });

        // Mirrors the ProcessCompleted handler: a matching process id fails the installation, and
        // another process for this group releases the block.
        WeakReferenceMessenger.Default.Register<ProcessFailed>(this, (recipient, message) =>
        {
            if (HasProcessId(message.InstallationProcessId))
            {
                _stateMachine.TryChangeState(AvailableProductTrigger.InstallationFailed);
            }
            else if (Product != null && message.ProductName == Product.Name && message.MajorVersion == Product.MajorVersion)
            {
                _stateMachine.TryChangeState(AvailableProductTrigger.Unblock);
            }
        });

        // The process id is matched against every version in the group, not only the selected one.
        // On a match, that version is selected if idle, and ContinueInstallation follows the
        // running process without calling the installer again. Any other process for the same
        // group blocks this one.
        WeakReferenceMessenger.Default.Register<ProcessStarted>(this, async (recipient, message) =>
        {
            if (TryGetProductByProcessId(message.InstallationProcessId, out var productModel))
            {
                SetSelectedProduct(productModel);
                await _stateMachine.TryChangeStateAsync(AvailableProductTrigger.ContinueInstallation);
            }
            else if (Product != null && message.ProductName == Product.Name && message.MajorVersion == Product.MajorVersion)
            {
                _stateMachine.TryChangeState(AvailableProductTrigger.Block);
            }
        });

        WeakReferenceMessenger.Default.Register<RegistryChanged>(this, (recipient, message) =>
        {
            // Messages for other names or major versions are ignored.
            if (Product == null || message.Product.ProductName != Product.Name || message.Product.MajorVersion != Product.MajorVersion)
            {
                return;
            }

            if (message.IsInstalled)
            {
                var installedProductModel = Products.FirstOrDefault(x => x.Id == message.Product.Id);
                if (installedProductModel != null)
                {
                    // Removes the installed version unless it is the selected one and either
                    // installing or completed. Example: if the selected version is Installed, it
                    // stays listed so it can still be launched or confirmed. A non-selected
                    // installed version is always removed.
                    if (installedProductModel != Product || (IsIdle() && !IsCompleted()))
                    {
                        // Changes to the collection are marshalled to the UI thread through the
                        // dispatcher.
                        Application.Current.Dispatcher.Invoke(() => Products.Remove(installedProductModel));
                    }
                }
            }

            if (!message.IsInstalled)
            {
                var productModel = Products.FirstOrDefault(x => x.Id == message.Product.Id);
                // Handles the selected version being uninstalled after its installation completed.
                if (productModel != null && productModel == Product && IsCompleted())
                {
                    if (State == AvailableProductState.Blocked)
                    {
                        // Blocked has no ConfirmInstallation permit, so the return target is
                        // rewritten instead, and a later Unblock then lands in Available.
                        _unBlockState = AvailableProductState.Available;
                    }
                    else
                    {
                        _stateMachine.TryChangeState(AvailableProductTrigger.ConfirmInstallation);
                    }
                }
            }

            // A version that is not installed, missing from the list and licensed to the user is
            // added back through InsertByReleaseDate.
            if (!message.IsInstalled && !Products.Any(x => x.Id == message.Product.Id) && message.Product.HasUserLicense)
            {
                Application.Current.Dispatcher.Invoke(() => Products.InsertByReleaseDate(new ProductModel(message.Product)));
            }

            // Runs after any change for this group. Publishes the group's removal if the list is
            // empty, and reselects the first version unless installing.
            EnsureHasProducts();
            SetDefaultSelectedProduct();

        });

        WeakReferenceMessenger.Default.Register<AnotherInstanceStartedUpWithCustomUriParameters>(this, async (recipient, message) =>
        {
            // Requires an exact name and full version match. Because of the short-circuit, the
            // trigger fires only when a match exists, and the machine accepts it only from
            // Available or StartedUpWithCustomUriParameters.
            if (Products.FirstOrDefault(product => product.Version == message.ProductVersion && product.Name == message.ProductName) is { } productModel
                && _stateMachine.TryChangeState(AvailableProductTrigger.StaredUpWithCustomUriParameters))
            {
                SetSelectedProduct(productModel);
                await _availableProductSelectedPublisher.PublishAsync(new AvailableProductSelected(productModel.Id));
            }
            else
            {
                // Reached when there is no match or the trigger was refused. The reset is
                // permitted only from StartedUpWithCustomUriParameters, returning it to Available.
                _stateMachine.TryChangeState(AvailableProductTrigger.ResetStaredUpWithCustomUriParameters);
            }
        });
        #endregion
    }
    #endregion

    #region Methods

    protected override async void OnProductChanged()
    {
        // Selects the first version in the group for which custom-URI startup parameters are
        // stored, then moves into the custom-URI state and announces the selection. The out value
        // is discarded, since only its presence matters here.
        if (Products.FirstOrDefault(product => _customUriStartupParametersService.TryGetParameters(product.Name, product.Version, out _)) is { } productModel)
        {
            if (_stateMachine.TryChangeState(AvailableProductTrigger.StaredUpWithCustomUriParameters))
            {
                SetSelectedProduct(productModel);
                await _availableProductSelectedPublisher.PublishAsync(new AvailableProductSelected(productModel.Id));
            }
        }
    }

    /// <summary>
    /// Only Installing counts as busy. Blocked, Launching and the failure states are all idle.
    /// </summary>
    public override bool IsIdle() => State != AvailableProductState.Installing;

    /// <summary>
    /// The &amp;&amp; binds tighter than ||, so this is true in Installed, or in Blocked when
    /// Blocked was entered from Installed.
    /// </summary>
    public override bool IsCompleted() => State == AvailableProductState.Installed || _unBlockState == AvailableProductState.Installed && State == AvailableProductState.Blocked;

    protected override bool HasProcessId(string processId)
    {
        // Compares only against the selected product's id, unlike TryGetProductByProcessId, which
        // searches the whole group.
        return GetInstallationProcessId(Product) == processId;
    }

    public static string GetInstallationProcessId(ProductModel? product)
    {
        // Builds the id that links installer messages to a product. Example: Id 42 gives
        // "install-42". A null product gives "install-" followed by nothing.
        return $"install-{product?.Id}";
    }

    protected bool TryGetProductByProcessId(string processId, [NotNullWhen(true)] out ProductModel? productModel)
    {
        // Scans every version so that a process started elsewhere can be attributed to any member
        // of the group.
        productModel = Products.FirstOrDefault(product => GetInstallationProcessId(product) == processId);
        if (productModel is null)
        {
            return false;
        }
        return true;
    }

    private async Task InstallAsync()
    {
        // Clears the progress from any earlier attempt before starting.
        InstallationProgress.Reset();

        Result result = await _productInstallerService.InstallAsync(GetInstallationProcessId(Product),
                                                                    Product.Id,
                                                                    Product.Name,
                                                                    Product.MajorVersion,
                                                                    Product.InstallerDownloadPath,
                                                                    Product.ContentLength);

        // Only an immediate failure is handled here. Success is reported later by the
        // ProcessCompleted message, whose process id matches the one passed above.
        if (result.IsFailed)
        {
            _stateMachine.TryChangeState(AvailableProductTrigger.InstallationFailed);
        }
    }

    private void Launch()
    {
        // The non-null assertions rely on LaunchCommand checking both values first.
        Result result = _productLauncher.LaunchProduct(Product.ExecutableName!, Product.RegistryPath!);

        if (result.IsSuccess)
        {
            _stateMachine.TryChangeState(AvailableProductTrigger.LaunchSuccessful);
        }
        else
        {
            _stateMachine.TryChangeState(AvailableProductTrigger.LaunchFailed);
        }
    }

    private void SetDefaultSelectedProduct()
    {
        // The selection is never changed while installing, so the product being installed stays
        // selected.
        if (IsIdle() && Products.Any())
        {
            Product = Products.First();
        }
    }

    private void SetSelectedProduct(ProductModel productModel)
    {
        // Ignores products outside this group and any selection while installing.
        if (IsIdle() && Products.Contains(productModel))
        {
            Product = productModel;
        }
    }

    private void EnsureHasProducts()
    {
        if (!Products.Any())
        {
            // Identifies the group by its ProductName and MajorVersion so its owner can remove it.
            _productRemovedPublisher.PublishAsync(new AvailableProductGroupRemoved(ProductName, MajorVersion));
        }
    }

    private void ConfirmInstallation()
    {
        // Removal comes before the emptiness check, so confirming the last remaining version
        // publishes the group's removal.
        if (Products.Contains(Product))
        {
            Products.Remove(Product);
        }

        // Returns to Available from Installed or FailedToLaunch before another version is picked
        // as the default.
        _stateMachine.TryChangeState(AvailableProductTrigger.ConfirmInstallation);

        EnsureHasProducts();
        SetDefaultSelectedProduct();
    }
    #endregion
}
