using ZENLELIX.Assistant.Auth.Interfaces;

namespace ZENLELIX.Assistant.Auth.Services;

internal class AuthenticationMethodManager : IAuthenticationMethodManager
{
    /// <summary>
    /// Holds the sign-in method chosen for the session; the shown code has no rule for when it may
    /// be set.
    /// </summary>
    public AuthenticationMethod AuhtenticationMethod { get; set; }
}
