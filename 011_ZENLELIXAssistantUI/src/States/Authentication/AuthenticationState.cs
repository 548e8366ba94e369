/*
 * Authentication states covering idle, method selection, silent, interactive and PAT login, their
 * failures, logout in progress, and the logged-out cases requiring OAuth or PAT.
 */
namespace ZENLELIX.Assistant.UI.States.Authentication
{
    public enum AuthenticationState
    {
        Idle,
        SelectingAuthenticationMethod,
        LoggedIn,
        SilentLoginInProgress,
        InteractiveLoginInProgress,
        LoginOAuthFailed,
        LoginPatFailed,
        LoggedOutOAuthRequired,
        LoggedOutPatRequired,
        LogoutInProgress,
        PatLoginInProgress


    }
}
