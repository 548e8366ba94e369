/*
 * Declares a choice between OAuth and personal-access-token authentication.
 */
namespace ZENLELIX.Assistant.Auth.Services;

public enum AuthenticationMethod
{
    OAuth,
    Pat
}

public interface IAuthenticationMethodManager
{
    AuthenticationMethod AuthenticationMethod { get; internal set; }
}
