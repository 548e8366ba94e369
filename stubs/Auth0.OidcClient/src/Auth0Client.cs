// Stand-in for the Auth0.OidcClient package (a sign-in service), written for this project (own
// code, shaped by its callers). No sign-in service is reached: login sends the configured browser
// straight back to the redirect URI with a fresh code and, when the browser reports success, hands
// back tokens for the local account that this stand-in issues itself (see IssuedTokens); logout
// sends the browser straight to the post-logout redirect URI. A refresh answers new tokens for a
// refresh token this stand-in issued and an error for any other.
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;

namespace Auth0.OidcClient;

/// <summary>Signs in and out through the browser set in <see cref="Auth0ClientOptions.Browser"/>.</summary>
public class Auth0Client
{
    private readonly Auth0ClientOptions _options;

    public Auth0Client(Auth0ClientOptions options)
    {
        _options = options;
    }

    /// <summary>
    /// Sends the browser to the redirect URI with a fresh code; the result is an error unless the
    /// browser reports success.
    /// </summary>
    /// <param name="extraParameters">Accepted for signature compatibility; no authorize page is asked.</param>
    public async Task<LoginResult> LoginAsync(object? extraParameters = null, CancellationToken cancellationToken = default)
    {
        var startUrl = $"{_options.RedirectUri}?code={IssuedTokens.NewValue()}";

        var browserResult = await _options.Browser!.InvokeAsync(new BrowserOptions(startUrl, _options.RedirectUri), cancellationToken);

        return browserResult.ResultType == BrowserResultType.Success
            ? new IssuedLoginResult(IssuedTokens.Issue())
            : new LoginResult(browserResult.Error ?? browserResult.ResultType.ToString());
    }

    /// <summary>
    /// Sends the browser to the post-logout redirect URI and returns how the browser answered.
    /// </summary>
    /// <param name="federated">Accepted for signature compatibility; no identity provider is asked.</param>
    /// <param name="extraParameters">Accepted for signature compatibility; no logout page is asked.</param>
    public async Task<BrowserResultType> LogoutAsync(bool federated = false, object? extraParameters = null, CancellationToken cancellationToken = default)
    {
        var browserResult = await _options.Browser!.InvokeAsync(new BrowserOptions(_options.PostLogoutRedirectUri, _options.PostLogoutRedirectUri), cancellationToken);

        return browserResult.ResultType;
    }

    /// <summary>
    /// New tokens for a refresh token this stand-in issued, which is used up by it; an error result
    /// for any other.
    /// </summary>
    public Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(IssuedTokens.Redeem(refreshToken)
            ? new IssuedRefreshTokenResult(IssuedTokens.Issue())
            : new RefreshTokenResult { Error = "invalid_grant" });
    }
}
