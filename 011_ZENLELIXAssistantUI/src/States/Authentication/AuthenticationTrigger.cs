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
        /// <summary>
        /// The member name is spelled this way; renaming it changes any code or configuration that
        /// refers to it by name.
        /// </summary>
        UseAvailabePat
    }
}
