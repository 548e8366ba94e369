/*
 * Authentication triggers: starting silent, interactive or PAT login, reporting the login outcome,
 * logging out and its completion, and switching between PAT and OAuth.
 */
namespace ZENLELIX.Assistant.UI.States.Authentication
{
    public enum AuthenticationTrigger
    {
        LoginSilent,
        LoginInteractive,
        LoginWithPat,
        LoginSucceeded,
        LoginFailed,
        Logout,
        LogoutOAuthCompleted,
        LogoutPatCompleted,
        ChangeAuthenticationMethodToPat,
        ChangeAuthenticationMethodToOAuth,
        UseAvailabePat
    }
}
