// Stand-in for the Auth0.OidcClient package (a sign-in service), written for this project (own
// code, shaped by its callers). Login and logout only drive the configured browser with the
// authorize or logout URL and hand back what the browser answered; no code is exchanged for tokens,
// so a successful LoginResult carries no tokens. RefreshTokenAsync calls no token endpoint: it
// always returns an error RefreshTokenResult (the real result's token properties cannot be set
// from outside IdentityModel.OidcClient), which callers treat as a failed silent login.
using System.Reflection;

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
    /// Opens the authorize page; the result is an error unless the browser reports success.
    /// </summary>
    /// <param name="extraParameters">An object (e.g. anonymous) whose public properties are added to the authorize URL.</param>
    public async Task<LoginResult> LoginAsync(object? extraParameters = null, CancellationToken cancellationToken = default)
    {
        var startUrl = BuildUrl("authorize", extraParameters,
            ("response_type", "code"),
            ("client_id", _options.ClientId),
            ("redirect_uri", _options.RedirectUri),
            ("scope", _options.Scope));

        var browserResult = await _options.Browser!.InvokeAsync(new BrowserOptions(startUrl, _options.RedirectUri), cancellationToken);

        return browserResult.ResultType == BrowserResultType.Success
            ? new LoginResult()
            : new LoginResult(browserResult.Error ?? browserResult.ResultType.ToString());
    }

    /// <summary>
    /// Opens the logout page and returns how the browser answered.
    /// </summary>
    /// <param name="federated">When true, the identity provider is asked to sign out too.</param>
    /// <param name="extraParameters">An object (e.g. anonymous) whose public properties are added to the logout URL.</param>
    public async Task<BrowserResultType> LogoutAsync(bool federated = false, object? extraParameters = null, CancellationToken cancellationToken = default)
    {
        var startUrl = BuildUrl("v2/logout", extraParameters,
            ("client_id", _options.ClientId),
            ("returnTo", _options.PostLogoutRedirectUri),
            ("federated", federated ? string.Empty : null));

        var browserResult = await _options.Browser!.InvokeAsync(new BrowserOptions(startUrl, _options.PostLogoutRedirectUri), cancellationToken);

        return browserResult.ResultType;
    }

    /// <summary>
    /// Always an error result in this stand-in (see the file's top comment).
    /// </summary>
    public Task<RefreshTokenResult> RefreshTokenAsync(string refreshToken, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(new RefreshTokenResult { Error = "Refreshing tokens is not supported by this stand-in." });
    }

    /// <summary>
    /// Builds https://{Domain}/{path}?... from the given pairs (those with a null value are left
    /// out; an empty value gives a bare key) and the extra parameters' public properties.
    /// </summary>
    private string BuildUrl(string path, object? extraParameters, params (string Key, string? Value)[] parameters)
    {
        var extra = extraParameters?.GetType()
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select(p => (p.Name, p.GetValue(extraParameters)?.ToString()))
            ?? [];

        var query = parameters.Concat(extra)
            .Where(p => p.Item2 is not null)
            .Select(p => p.Item2 == string.Empty
                ? Uri.EscapeDataString(p.Item1)
                : $"{Uri.EscapeDataString(p.Item1)}={Uri.EscapeDataString(p.Item2!)}");

        return $"https://{_options.Domain}/{path}?{string.Join("&", query)}";
    }
}
