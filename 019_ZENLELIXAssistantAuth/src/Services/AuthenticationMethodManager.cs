using ZENLELIX.Assistant.Auth.Interfaces;

namespace ZENLELIX.Assistant.Auth.Services;

internal class AuthenticationMethodManager : IAuthenticationMethodManager
{
    /// <summary>
    /// Holds the sign-in method chosen for the session.
    /// </summary>
    public AuthenticationMethod AuthenticationMethod { get; set; }
}
