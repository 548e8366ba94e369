// Stand-in for the Auth0.OidcClient package (a sign-in service), written for this project (own
// code, shaped by its callers): a plain options bag with the properties the callers set.
using IdentityModel.OidcClient.Browser;

namespace Auth0.OidcClient;

/// <summary>Settings for <see cref="Auth0Client"/>.</summary>
public class Auth0ClientOptions
{
    /// <summary>Host name of the sign-in tenant; accepted for signature compatibility, no sign-in service is reached.</summary>
    public string Domain { get; set; } = string.Empty;

    public string ClientId { get; set; } = string.Empty;

    /// <summary>Accepted for signature compatibility; the issued tokens carry no scope.</summary>
    public string? Scope { get; set; }

    /// <summary>Where the browser is sent back to after signing in; the browser's end URL for login.</summary>
    public string? RedirectUri { get; set; }

    /// <summary>Where the browser is sent back to after signing out; the browser's end URL for logout.</summary>
    public string? PostLogoutRedirectUri { get; set; }

    /// <summary>Sends the user to the start URL and waits for the redirect back.</summary>
    public IBrowser? Browser { get; set; }

    /// <summary>Accepted for signature compatibility; this stand-in makes no back-channel calls.</summary>
    public HttpMessageHandler? BackchannelHandler { get; set; }

    /// <summary>Accepted for signature compatibility; this stand-in makes no refresh calls.</summary>
    public HttpMessageHandler? RefreshTokenMessageHandler { get; set; }
}
