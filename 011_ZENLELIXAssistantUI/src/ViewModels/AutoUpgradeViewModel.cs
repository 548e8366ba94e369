/*
 * Runs the application's self-upgrade flow as a Stateless state machine behind four WPF commands:
 * check for an upgrade, download it, schedule its install, or skip it. The entry actions of
 * CheckingForUpgrades, DownloadingUpgrade and Upgrading call the upgrade service and then fire the
 * next trigger from the result, so a single check can chain through several states when the
 * automatic flags are set. Each step leaves its output in a field (versions, download URI,
 * downloaded path) for the next step to read. Every transition is copied to the observable State
 * on the UI dispatcher, which re-queries the commands' availability. Progress updates and external
 * check requests arrive through the weak-reference messenger.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Stateless;

using Serilog;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using ZENLELIX.Assistant.AutoUpgrade;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.Models;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.UI.States;
using ZENLELIX.Assistant.UI.States.AutoUpgrade;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;


namespace ZENLELIX.Assistant.UI.ViewModels
{
    public partial class AutoUpgradeViewModel : ObservableObject
    {
        private readonly IAutoUpgradeService _autoUpgradeService;

        private readonly StateMachine<AutoUpgradeState, AutoUpgradeTrigger> _stateMachine;

        /// <summary>
        /// One id per view model instance, passed to every service call and used to pick out this
        /// flow's Progress messages from any others on the messenger.
        /// </summary>
        private string _installationStepId = Guid.NewGuid().ToString();
        /// <summary>
        /// Written by CheckAutoUpgradeAsync and read by DownloadUpgradeAsync, so a download only
        /// has a URI after a successful check.
        /// </summary>
        private string _upgradeDownloadUri = string.Empty;
        /// <summary>
        /// Written by DownloadUpgradeAsync and read by ScheduleUpgradeAsync; it stays empty if
        /// Upgrading is reached without a download.
        /// </summary>
        private string _downloadedUpgradePath = string.Empty;

        /// <summary>
        /// Only the OnTransitioned handler assigns this, so it mirrors the machine's state; each
        /// change re-evaluates all four commands' CanExecute.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SkipUpgradeCommand))]
        [NotifyCanExecuteChangedFor(nameof(DownloadUpgradeCommand))]
        [NotifyCanExecuteChangedFor(nameof(ApplyUpgradeCommand))]
        [NotifyCanExecuteChangedFor(nameof(CheckAutoUpgradeCommand))]
        private AutoUpgradeState _state;

        [ObservableProperty]
        private string _currentVersion = string.Empty;

        [ObservableProperty]
        private string _latestVersion = string.Empty;

        [ObservableProperty]
        private string _failureDescription = string.Empty;

        [ObservableProperty]
        private InstallationProgressModel _autoUpgradeProgress = new InstallationProgressModel();

        public IAsyncRelayCommand CheckAutoUpgradeCommand { get; }

        public IAsyncRelayCommand ApplyUpgradeCommand { get; }

        public IAsyncRelayCommand DownloadUpgradeCommand { get; }

        public IAsyncRelayCommand SkipUpgradeCommand { get; }

        /// <summary>
        /// Plain properties with no change notification; the guards read them when a trigger fires,
        /// so a change takes effect on the next transition.
        /// </summary>
        public bool AutomaticUpgradeDownload { get; set; }

        public bool AutomaticUpgradeInstall { get; set; }

        /// <summary>
        /// When false, AutoUpgradeCheckRequest messages are ignored and a check starts only through
        /// CheckAutoUpgradeCommand.
        /// </summary>
        public bool HandleAutoUpgradeCheckRequest { get; set; }

        public AutoUpgradeViewModel(IAutoUpgradeService autoUpgradeService,
                                    IStateMachineTracker<AutoUpgradeState, AutoUpgradeTrigger> stateMachineTracker,
                                    ITelemetryEngine telemetryEngine,
                                    IPublisher<AutoUpgradeCompleted> autoUpgradeCompletedPublisher,
                                    IStateInitializer<AutoUpgradeState> stateInitializer)
        {
            // The field is set directly, not through State, so no notification is raised before
            // the commands exist, and the machine starts in the same state.
            _state = stateInitializer.InitialState;
            _stateMachine = new StateMachine<AutoUpgradeState, AutoUpgradeTrigger>(_state);
            stateMachineTracker.Track(_stateMachine);

            _autoUpgradeService = autoUpgradeService;

            _stateMachine.Configure(AutoUpgradeState.Idle)
                .Permit(AutoUpgradeTrigger.StartCheckingForUpgrade, AutoUpgradeState.CheckingForUpgrades);

            // Entering this state runs the check, whose result fires one of the three triggers
            // below.
            _stateMachine.Configure(AutoUpgradeState.CheckingForUpgrades)
                .OnEntryAsync(CheckAutoUpgradeAsync)
                .OnEntry(() => telemetryEngine.TrackButtonClick("CheckAutoUpgrade"))
                .Permit(AutoUpgradeTrigger.CheckingForUpgradesFailed, AutoUpgradeState.Failed)
                .Permit(AutoUpgradeTrigger.UpgradeNotFound, AutoUpgradeState.UpToDate)
                .PermitIf(AutoUpgradeTrigger.UpgradeFound, AutoUpgradeState.UpgradeAvailable, () => !AutomaticUpgradeDownload)
                .PermitIf(AutoUpgradeTrigger.UpgradeFound, AutoUpgradeState.DownloadingUpgrade, () => AutomaticUpgradeDownload);

            _stateMachine.Configure(AutoUpgradeState.UpgradeAvailable)
                .Permit(AutoUpgradeTrigger.DownloadUpgrade, AutoUpgradeState.DownloadingUpgrade)
                .Permit(AutoUpgradeTrigger.SkipUpgrade, AutoUpgradeState.UpgradeSkipped);

            _stateMachine.Configure(AutoUpgradeState.DownloadingUpgrade)
                .OnEntryAsync(DownloadUpgradeAsync)
                .Permit(AutoUpgradeTrigger.UpgradeDownloadingFailed, AutoUpgradeState.Failed)
                .PermitIf(AutoUpgradeTrigger.UpgradeDownloaded, AutoUpgradeState.UpgradeDownloaded, () => !AutomaticUpgradeInstall)
                .PermitIf(AutoUpgradeTrigger.UpgradeDownloaded, AutoUpgradeState.Upgrading, () => AutomaticUpgradeInstall);

            _stateMachine.Configure(AutoUpgradeState.UpgradeDownloaded)
                .Permit(AutoUpgradeTrigger.Upgrade, AutoUpgradeState.Upgrading)
                .Permit(AutoUpgradeTrigger.SkipUpgrade, AutoUpgradeState.UpgradeSkipped);

            // Upgrading permits only UpgradeFailed; after a successful schedule no trigger leaves
            // this state.
            _stateMachine.Configure(AutoUpgradeState.Upgrading)
                .OnEntry(() => telemetryEngine.TrackEvent("UpgradeScheduled", new { CurrentVersion, LatestVersion }))
                .OnEntryAsync(ScheduleUpgradeAsync)
                .Permit(AutoUpgradeTrigger.UpgradeFailed, AutoUpgradeState.Failed);

            // From Failed the user can retry the check or skip. LatestVersion in the event is
            // still empty if the first check failed.
            _stateMachine.Configure(AutoUpgradeState.Failed)
                .OnEntry(() => telemetryEngine.TrackEvent("UpgradeFailed", new { CurrentVersion, LatestVersion }))
                .Permit(AutoUpgradeTrigger.StartCheckingForUpgrade, AutoUpgradeState.CheckingForUpgrades)
                .Permit(AutoUpgradeTrigger.SkipUpgrade, AutoUpgradeState.UpgradeSkipped);

            // Both UpToDate and UpgradeSkipped publish AutoUpgradeCompleted, so listeners get one
            // completion signal whether or not an upgrade was offered.
            _stateMachine.Configure(AutoUpgradeState.UpToDate)
                .OnEntryAsync(async () => await autoUpgradeCompletedPublisher.PublishAsync(new AutoUpgradeCompleted()))
                .Permit(AutoUpgradeTrigger.StartCheckingForUpgrade, AutoUpgradeState.CheckingForUpgrades);

            _stateMachine.Configure(AutoUpgradeState.UpgradeSkipped)
                .OnEntry(() => telemetryEngine.TrackEvent("UpgradeSkipped", new { CurrentVersion, LatestVersion }))
                .OnEntryAsync(async () => await autoUpgradeCompletedPublisher.PublishAsync(new AutoUpgradeCompleted()))
                .Permit(AutoUpgradeTrigger.StartCheckingForUpgrade, AutoUpgradeState.CheckingForUpgrades);

            // Ensure ui gets notified of any state machine changes
            _stateMachine.OnTransitioned(transition =>
            {
                // Transitions can be fired from service continuations off the UI thread; Invoke
                // sets State on the dispatcher thread before the handler returns.
                Application.Current.Dispatcher.Invoke(() => State = transition.Destination);
            });

            _stateMachine.Activate();

            // Each command's CanExecute asks the machine with CanFire, which checks the current
            // state and any guards, so a button is enabled only where its trigger is permitted.
            CheckAutoUpgradeCommand = new AsyncRelayCommand(async () => await _stateMachine.FireAsync(AutoUpgradeTrigger.StartCheckingForUpgrade),
                                                            () => _stateMachine.CanFire(AutoUpgradeTrigger.StartCheckingForUpgrade));
            DownloadUpgradeCommand = new AsyncRelayCommand(async () => await _stateMachine.FireAsync(AutoUpgradeTrigger.DownloadUpgrade),
                                                            () => _stateMachine.CanFire(AutoUpgradeTrigger.DownloadUpgrade));
            ApplyUpgradeCommand = new AsyncRelayCommand(async () => await _stateMachine.FireAsync(AutoUpgradeTrigger.Upgrade),
                                                        () => _stateMachine.CanFire(AutoUpgradeTrigger.Upgrade));
            SkipUpgradeCommand = new AsyncRelayCommand(async () => await _stateMachine.FireAsync(AutoUpgradeTrigger.SkipUpgrade),
                                                        () => _stateMachine.CanFire(AutoUpgradeTrigger.SkipUpgrade));

            WeakReferenceMessenger.Default.Register<Progress>(this, (recipient, message) =>
            {
                // Progress from other operations carries a different process id and is dropped
                // here.
                if (message.InstallationProcessId != _installationStepId) { return; }

                AutoUpgradeProgress.InstallationStep = message.InstallationStep;
                AutoUpgradeProgress.HasInstallationProgress = message.HasInstallationProgress;
                AutoUpgradeProgress.InstallationProgress = message.InstallationProgress;
                AutoUpgradeProgress.InstallationStepPhase = message.InstallationPhase;
            });


            // Handled like the check command but through TryChangeStateAsync, for requests sent by
            // other parts of the application.
            WeakReferenceMessenger.Default.Register<AutoUpgradeCheckRequest>(this, async (recipient, message) =>
            {
                if (!HandleAutoUpgradeCheckRequest) { return; }
                await _stateMachine.TryChangeStateAsync(AutoUpgradeTrigger.StartCheckingForUpgrade);
            });

            // Both null-conditionals can leave CurrentVersion null until a successful check
            // overwrites it.
            CurrentVersion = autoUpgradeService.GetCurrentPackageVersion()?.ValueOrDefault?.ToString();
        }

        private async Task CheckAutoUpgradeAsync()
        {
            // On failure the error text goes to FailureDescription and the machine moves to
            // Failed; on success both versions are recorded before choosing the trigger.
            var result = await _autoUpgradeService.IsAutoUpgradeAvailableAsync(_installationStepId);
            if (result.IsFailed)
            {
                FailureDescription = result.Error();
                _stateMachine.TryChangeState(AutoUpgradeTrigger.CheckingForUpgradesFailed);
                return;
            }

            CurrentVersion = result.Value.CurrentVersion.ToString();
            LatestVersion = result.Value.LatestVersion.ToString();

            // ShouldDownload alone decides between UpgradeFound and UpgradeNotFound; the download
            // URI is kept only when an upgrade is found.
            if (result.Value.ShouldDownload)
            {
                _upgradeDownloadUri = result.Value.InstallerDownloadUri;
                _stateMachine.TryChangeState(AutoUpgradeTrigger.UpgradeFound);
            }
            else
            {
                _stateMachine.TryChangeState(AutoUpgradeTrigger.UpgradeNotFound);
            }
        }

        private async Task DownloadUpgradeAsync()
        {
            // Uses the URI stored by the last successful check and the same process id, so its
            // Progress messages update AutoUpgradeProgress.
            var result = await _autoUpgradeService.DownloadUpgradeAsync(_installationStepId, _upgradeDownloadUri);

            if (result.IsFailed)
            {
                FailureDescription = result.Error();
                _stateMachine.TryChangeState(AutoUpgradeTrigger.UpgradeDownloadingFailed);
                return;
            }

            // The returned value is the local installer path that ScheduleUpgradeAsync passes to
            // the service.
            _downloadedUpgradePath = result.Value;

            _stateMachine.TryChangeState(AutoUpgradeTrigger.UpgradeDownloaded);
        }

        private async Task ScheduleUpgradeAsync()
        {
            // Hands the downloaded installer to the service; only a failed result moves the
            // machine on, to Failed.
            var result = await _autoUpgradeService.ScheduleUpgradeAsync(_installationStepId, _downloadedUpgradePath);

            if (result.IsFailed)
            {
                FailureDescription = result.Error();
                _stateMachine.TryChangeState(AutoUpgradeTrigger.UpgradeFailed);
                return;
            }

            // On success the machine stays in Upgrading; the deployment closes and restarts the
            // process.
        }
    }
}
