/*
 * Runs sign-in and sign-out through a Stateless state machine and mirrors its current state into
 * the bindable State property, which re-evaluates whether each command can run. Each login command
 * only fires a trigger. The entry actions of the in-progress states do the real work through the
 * authentication or personal access token services, then fire LoginSucceeded or LoginFailed to
 * move on. On entering or activating Idle, a stored token is checked first, and silent OAuth login
 * is the fallback. Successful logins publish UserAuthenticated. Logout picks the PAT or OAuth path
 * by whether a token is still stored.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ZENLELIX.Assistant.Auth.Interfaces;
using ZENLELIX.Assistant.Auth.PersonalAccessToken;
using ZENLELIX.Assistant.AutoUpgrade;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.UI.States;
using ZENLELIX.Assistant.UI.States.Authentication;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using Stateless;
using ZENLELIX.Assistant.UI.Views.Popup.Content;

namespace ZENLELIX.Assistant.UI.ViewModels;

public partial class AuthenticationViewModel : ObservableObject
{
    /// <summary>
    /// Built once in the constructor; every command's CanExecute asks this machine whether its
    /// trigger is allowed in the current state.
    /// </summary>
    private StateMachine<AuthenticationState, AuthenticationTrigger> _stateMachine;

    /// <summary>
    /// Bound to the token entry; LoginWithPatAsync validates and stores this value, and LogoutAsync
    /// refills it with the token being removed.
    /// </summary>
    [ObservableProperty] 
    private string _personalAccessToken;
    
    /// <summary>
    /// Copy of the machine's state for binding; each change makes the listed commands re-query
    /// CanExecute, so buttons follow the permitted triggers.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginInteractiveCommand))]
    [NotifyCanExecuteChangedFor(nameof(LoginSilentCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeAuthenticationMethodToPatCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeAuthenticationMethodToOAuthCommand))]
    [NotifyCanExecuteChangedFor(nameof(LoginWithPatCommand))]
    [NotifyCanExecuteChangedFor(nameof(ChangeSettingsCommand))]
    private AuthenticationState _state = AuthenticationState.LoggedOutOAuthRequired;
    
    /// <summary>
    /// Belongs to the newest interactive attempt; LoginInteractiveCommand cancels it so an older,
    /// still-pending attempt drops its result.
    /// </summary>
    private CancellationTokenSource _cts;

    private readonly IClientAwareTelemetry _clientAwareTelemetry;
    private readonly IAuthenticationService _authenticationService;
    private readonly IPublisher<UserAuthenticated> _userAuthenticatedPublisher;
    private readonly IPersonalAccessTokenService _personalAccessTokenService;

    public IAsyncRelayCommand LoginInteractiveCommand { get; }
    public IAsyncRelayCommand LoginSilentCommand { get; }
    public IAsyncRelayCommand LoginWithPatCommand { get; }
    public IAsyncRelayCommand ChangeAuthenticationMethodToPatCommand { get; }
    public IAsyncRelayCommand ChangeAuthenticationMethodToOAuthCommand { get; }
    public IAsyncRelayCommand ChangeSettingsCommand { get; }

    public AuthenticationViewModel(
        IAuthenticationService authenticationService,
        IClientAwareTelemetry clientAwareTelemetry,
        IStateMachineTracker<AuthenticationState, AuthenticationTrigger> stateMachineTracker,
        ITelemetryEngine telemetryEngine,
        IAutoUpgradeService autoUpgradeService,
        IStateInitializer<AuthenticationState> stateInitializer,
        IPublisher<UserAuthenticated> userAuthenticatedPublisher,
        IPublisher<ProxySettingsEditStart> proxySettingEditStartPublisher,
        IPersonalAccessTokenService personalAccessTokenService)
    {
        _userAuthenticatedPublisher = userAuthenticatedPublisher;
        _personalAccessTokenService = personalAccessTokenService;
        // Assigning the field directly starts State and the machine on the same initial state
        // without raising a change notification.
        _stateMachine = new StateMachine<AuthenticationState, AuthenticationTrigger>(_state = stateInitializer.InitialState);
        
        stateMachineTracker.Track(_stateMachine);

        _authenticationService = authenticationService;
        _clientAwareTelemetry = clientAwareTelemetry;

        // Concurrent executions let the user retry while a login is pending: the pending attempt
        // is cancelled, and PermitReentry reruns LoginInteractiveAsync.
        LoginInteractiveCommand = new AsyncRelayCommand(async () =>
        {
            _cts?.Cancel();

            await _stateMachine.FireAsync(AuthenticationTrigger.LoginInteractive);
        }, () => _stateMachine.CanFire(AuthenticationTrigger.LoginInteractive), AsyncRelayCommandOptions.AllowConcurrentExecutions);

        LoginSilentCommand = new AsyncRelayCommand(async () =>
        {
            await _stateMachine.FireAsync(AuthenticationTrigger.LoginSilent);
        }, () => _stateMachine.CanFire(AuthenticationTrigger.LoginSilent));

        ChangeAuthenticationMethodToPatCommand = new AsyncRelayCommand(async () =>
        {
            await _stateMachine.FireAsync(AuthenticationTrigger.ChangeAuthenticationMethodToPat);
        }, () => _stateMachine.CanFire(AuthenticationTrigger.ChangeAuthenticationMethodToPat));

        ChangeAuthenticationMethodToOAuthCommand = new AsyncRelayCommand(async () =>
        {
            await _stateMachine.FireAsync(AuthenticationTrigger.ChangeAuthenticationMethodToOAuth);
        }, () => _stateMachine.CanFire(AuthenticationTrigger.ChangeAuthenticationMethodToOAuth));

        LoginWithPatCommand = new AsyncRelayCommand(async () =>
        {
            await _stateMachine.FireAsync(AuthenticationTrigger.LoginWithPat);
        }, () => _stateMachine.CanFire(AuthenticationTrigger.LoginWithPat));

        // Has no CanExecute predicate, so it can run in every state; it only publishes a request
        // to start editing proxy settings.
        ChangeSettingsCommand = new AsyncRelayCommand(async () =>
        {
            await proxySettingEditStartPublisher.PublishAsync(new ProxySettingsEditStart());
        });

        // Both entry and activation run InitializeAsync, so a machine that starts in Idle checks
        // the stored token once activated.
        _stateMachine.Configure(AuthenticationState.Idle)
            .OnEntryAsync(InitializeAsync)
            .OnActivateAsync(InitializeAsync)
            .Permit(AuthenticationTrigger.UseAvailabePat, AuthenticationState.LoggedIn)
            .Permit(AuthenticationTrigger.LoginSilent, AuthenticationState.SilentLoginInProgress);

        _stateMachine.Configure(AuthenticationState.LoggedOutOAuthRequired)
            .Permit(AuthenticationTrigger.LoginSilent, AuthenticationState.SilentLoginInProgress)
            .Permit(AuthenticationTrigger.LoginInteractive, AuthenticationState.InteractiveLoginInProgress)
            .Permit(AuthenticationTrigger.ChangeAuthenticationMethodToPat, AuthenticationState.LoggedOutPatRequired);

        _stateMachine.Configure(AuthenticationState.LoggedOutPatRequired)
            .Permit(AuthenticationTrigger.LoginWithPat, AuthenticationState.PatLoginInProgress)
            .Permit(AuthenticationTrigger.ChangeAuthenticationMethodToOAuth, AuthenticationState.LoggedOutOAuthRequired);

        // A PAT failure leads to the LoginPatFailed state, where the user can retry, while a
        // failed silent login goes back to LoggedOutOAuthRequired.
        _stateMachine.Configure(AuthenticationState.PatLoginInProgress)
            .OnEntryAsync(LoginWithPatAsync)
            .Permit(AuthenticationTrigger.LoginFailed, AuthenticationState.LoginPatFailed)
            .Permit(AuthenticationTrigger.LoginSucceeded, AuthenticationState.LoggedIn);

        _stateMachine.Configure(AuthenticationState.SilentLoginInProgress)
            .OnEntryAsync(LoginSilentAsync)
            .Permit(AuthenticationTrigger.LoginFailed, AuthenticationState.LoggedOutOAuthRequired)
            .Permit(AuthenticationTrigger.LoginSucceeded, AuthenticationState.LoggedIn);

        // Reentry leaves and re-enters this state, so its entry action starts a fresh interactive
        // login.
        _stateMachine.Configure(AuthenticationState.InteractiveLoginInProgress)
            .OnEntryAsync(LoginInteractiveAsync)
            .Permit(AuthenticationTrigger.LoginFailed, AuthenticationState.LoginOAuthFailed)
            .Permit(AuthenticationTrigger.LoginSucceeded, AuthenticationState.LoggedIn)
            .PermitReentry(AuthenticationTrigger.LoginInteractive);
                
        _stateMachine.Configure(AuthenticationState.LoginOAuthFailed)
            .Permit(AuthenticationTrigger.LoginInteractive, AuthenticationState.InteractiveLoginInProgress)
            .Permit(AuthenticationTrigger.ChangeAuthenticationMethodToPat, AuthenticationState.LoggedOutPatRequired);

        _stateMachine.Configure(AuthenticationState.LoginPatFailed)
            .Permit(AuthenticationTrigger.LoginWithPat, AuthenticationState.PatLoginInProgress)
            .Permit(AuthenticationTrigger.ChangeAuthenticationMethodToOAuth, AuthenticationState.LoggedOutOAuthRequired);

        _stateMachine.Configure(AuthenticationState.LoggedIn)
            .Permit(AuthenticationTrigger.Logout, AuthenticationState.LogoutInProgress);

        // LogoutAsync decides which completion trigger fires, so the user lands on the logged-out
        // screen for the method they used.
        _stateMachine.Configure(AuthenticationState.LogoutInProgress)
            .OnEntryAsync(LogoutAsync)
            .OnEntry(() => telemetryEngine.TrackButtonClick("Logout"))
            .PermitIf(AuthenticationTrigger.LogoutOAuthCompleted, AuthenticationState.LoggedOutOAuthRequired)
            .PermitIf(AuthenticationTrigger.LogoutPatCompleted, AuthenticationState.LoggedOutPatRequired);

        // Transitions can finish off the UI thread, so the bound State is set through the
        // dispatcher.
        _stateMachine.OnTransitioned((transition) => Application.Current.Dispatcher.Invoke(() => State = transition.Destination));
        
        _stateMachine.ActivateAsync();

        // Any AuthenticationRequest message is handled as a Logout trigger on this machine.
        WeakReferenceMessenger.Default.Register<AuthenticationRequest>(this, async (recipient, message) =>
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.Logout);
        });
    }

    private async Task LoginSilentAsync()
    {
        // ConfigureAwait(true) resumes on the captured context, so the state changes after the
        // await happen there.
        var loginResult = await _authenticationService.LoginSilentAsync().ConfigureAwait(true);

        if (loginResult.IsSuccess)
        {
            // The state moves to LoggedIn before subscribers hear of the user; telemetry then tags
            // the client with name and email.
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LoginSucceeded);
            // A null user name is published as an empty string.
            await _userAuthenticatedPublisher.PublishAsync(new UserAuthenticated(_authenticationService.UserName ?? string.Empty));
            _clientAwareTelemetry.SetClient(_authenticationService.UserName, _authenticationService.UserEmail);
        }
        else
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LoginFailed);
        }
    }
    
    private async Task LoginInteractiveAsync()
    {
        // A local copy is kept so the check after the await tests this attempt's source, even if a
        // retry has already replaced _cts.
        var cts = _cts = new CancellationTokenSource();
        var loginResult = await _authenticationService.LoginAsync(cts.Token).ConfigureAwait(true);
        
        // No longer interactive --meaning this task has been canceled by user, so bail.
        if (cts.IsCancellationRequested)
        {
            // No trigger is fired here; the retry that cancelled this attempt owns the state from
            // now on.
            return;
        }
        
        if (loginResult.IsSuccess)
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LoginSucceeded);

            // Brings the main window to the front on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.MainWindow.BringToFront();
            });

            await _userAuthenticatedPublisher.PublishAsync(new UserAuthenticated(_authenticationService.UserName ?? string.Empty));
            _clientAwareTelemetry.SetClient(_authenticationService.UserName, _authenticationService.UserEmail);
        }
        else
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LoginFailed);
        }
    }

    private async Task LoginWithPatAsync()
    {
        // The user-name lookup validates the token. Because of the short-circuit, the token is
        // stored only after a successful lookup, and a failure in either step fires LoginFailed.
        var userNameResult = await _personalAccessTokenService.GetUserNameByPersonalAccessToken(PersonalAccessToken);

        if (userNameResult.IsSuccess && _personalAccessTokenService.SetPersonalAccessToken(PersonalAccessToken).IsSuccess)
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LoginSucceeded);
            await _userAuthenticatedPublisher.PublishAsync(new UserAuthenticated(userNameResult.Value));
        }
        else
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LoginFailed);
        }
    }

    /// <summary>
    /// A missing stored token, or one whose user-name lookup fails, falls back to silent OAuth
    /// login; a valid one goes straight to LoggedIn.
    /// </summary>
    private async Task InitializeAsync()
    {
        var personalAccessTokenResult = _personalAccessTokenService.ReadPersonalAccessToken();

        if(!personalAccessTokenResult.IsSuccess)
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LoginSilent);
            return;
        }

        var userNameResult = await _personalAccessTokenService.GetUserNameByPersonalAccessToken(personalAccessTokenResult.Value);

        if (userNameResult.IsSuccess)
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.UseAvailabePat);
            await _userAuthenticatedPublisher.PublishAsync(new UserAuthenticated(userNameResult.Value));
        }
        else
        {
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LoginSilent);
        }
    }

    private async Task LogoutAsync()
    {
        // A stored token shows that this was a PAT session; otherwise the OAuth session is signed
        // out.
        var personalAccessTokenResult = _personalAccessTokenService.ReadPersonalAccessToken();

        if(personalAccessTokenResult.IsSuccess)
        {
            // The removed token stays in the entry field, so logging in again only needs the
            // button.
            PersonalAccessToken = personalAccessTokenResult.Value;    
            _personalAccessTokenService.RemovePersonalAccessToken();
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LogoutPatCompleted);
        }
        else
        {
            await _authenticationService.LogoutAsync();
            await _stateMachine.TryChangeStateAsync(AuthenticationTrigger.LogoutOAuthCompleted);
            // After an OAuth sign-out the main window is brought to the front on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Application.Current.MainWindow.BringToFront();
            });
        }

        // Runs on both paths, so telemetry is no longer tied to the signed-out user.
        _clientAwareTelemetry.SetEnvironmentClient();
    }
}
