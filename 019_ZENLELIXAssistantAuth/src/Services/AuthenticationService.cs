/*
 * Runs the interactive Auth0 sign-in and sign-out through the user's default browser and a local
 * HTTP listener, and renews tokens silently from a stored refresh token. LoginAsync and
 * LogoutAsync each pick a free port and build Auth0 client options whose SystemBrowser is bound to
 * a loopback listener. Each then sends the browser on to a configured success or failure page
 * before the listener is disposed. Tokens from a successful login or refresh are kept in
 * AccessToken and IdToken, and the refresh token goes to IRefreshTokenStorage; a successful logout
 * clears all three. LoginSilentAsync can only succeed after an earlier login has stored a refresh
 * token.
 */
using Auth0.OidcClient;

using ZENLELIX.Assistant.Auth.Browser;
using ZENLELIX.Assistant.Auth.Extensions;
using ZENLELIX.Assistant.Auth.Interfaces;
using ZENLELIX.Assistant.Settings;

using ZENLELIX.Core.Infrastructure;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Core.Infrastructure.Proxy;

using FluentResults;

using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;
using Result = FluentResults.Result;

using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace ZENLELIX.Assistant.Auth.Services;

public class AuthenticationService : IAuthenticationService
{
    /// <summary>
    /// The "Global\" prefix makes the named mutex visible machine-wide, so LoginSilentAsync is
    /// serialized across every process that opens this name, not just within this instance.
    /// </summary>
    private const string MUTEX_ID = @"Global\AuthenticationService";

    private readonly IPortProvider freePortProvider;
    private readonly IRefreshTokenStorage refreshTokenStorage;
    private readonly IOptions<Auth0Settings> auth0Options;
    private readonly IOptions<BrowserAuthenticationSettings> browserAuthSettings;
    private readonly IOptions<RedirectUriMapSettings> redirectUriMapSettings;
    private readonly IRedirectUriMapService redirectUriMapService;
    private readonly ITelemetryEngine telemetryEngine;
    private readonly IHttpClientHandlerProxyConfigurator httpClientHandlerProxyConfigurator;
    private readonly IProxySettingsProvider proxySettingsProvider;
    private readonly ISystemBrowserFactory systemBrowserFactory;
    private readonly IServiceProvider serviceProvider;
    /// <summary>
    /// Taken without initial ownership; it is acquired only for the span of LoginSilentAsync and
    /// released in its finally block.
    /// </summary>
    private readonly Mutex _mutex;

    public AuthenticationService(IPortProvider _freePortProvider,
                                IRefreshTokenStorage _refreshTokenStorage,
                                IOptions<Auth0Settings> _auth0Options,
                                IOptions<BrowserAuthenticationSettings> _browserAuthSettings,
                                IOptions<RedirectUriMapSettings> _redirectUriMapSettings,
                                IRedirectUriMapService _redirectUriMapService,
                                ITelemetryEngine _telemetryEngine,
                                IHttpClientHandlerProxyConfigurator _httpClientHandlerProxyConfigurator,
                                IProxySettingsProvider _proxySettingsProvider,
                                ISystemBrowserFactory _systemBrowserFactory,
                                IServiceProvider serviceProvider)
    {
        freePortProvider = _freePortProvider;
        refreshTokenStorage = _refreshTokenStorage;
        auth0Options = _auth0Options;
        browserAuthSettings = _browserAuthSettings;
        redirectUriMapSettings = _redirectUriMapSettings;
        redirectUriMapService = _redirectUriMapService;
        telemetryEngine = _telemetryEngine;
        httpClientHandlerProxyConfigurator = _httpClientHandlerProxyConfigurator;
        proxySettingsProvider = _proxySettingsProvider;
        systemBrowserFactory = _systemBrowserFactory;
        this.serviceProvider = serviceProvider;
        AccessToken = string.Empty;
        IdToken = string.Empty;
        _mutex = new Mutex(false, MUTEX_ID);
    }

    /// <summary>
    /// Empty until a login or silent refresh succeeds, and reset to empty by a successful logout.
    /// </summary>
    public string AccessToken { get; private set; }

    public string IdToken { get; private set; }

    /// <summary>
    /// Both user properties read claims from the current IdToken, so they change whenever
    /// LoginAsync, LoginSilentAsync or LogoutAsync replaces it.
    /// </summary>
    public string UserName => IdToken.GetClaimValue("name");

    public string UserEmail => IdToken.GetClaimValue("email");

    public async Task<Result<LoginResult>> LoginAsync(CancellationToken ct = default)
    {

        // Result.Try turns an exception from the hosts-file setup into a failed result, so any
        // error falls back to the localhost redirect below instead of aborting the login.
        var tryConfigureRedirectUriMapResult = await Result.Try(async Task<bool> () => await redirectUriMapService.TryConfigureRedirectUriMapAsync(redirectUriMapSettings.Value.LocalhostAddress, redirectUriMapSettings.Value.CustomRedirectUri));

        // The custom host name is used only when a hosts entry maps it to the local address;
        // otherwise the browser is sent straight to LocalhostAddress.
        string redirectUri = tryConfigureRedirectUriMapResult.IsSuccess && tryConfigureRedirectUriMapResult.Value
            ? redirectUriMapSettings.Value.CustomRedirectUri
            : redirectUriMapSettings.Value.LocalhostAddress;

        var listener = serviceProvider.GetRequiredService<ILoopbackListener>();

        try
        {
            // Selecting a port that no TCP listener currently holds keeps the browser callback
            // from landing on another program; an empty or fully occupied pool ends the login
            // here.
            var portResult = freePortProvider.GetFreePort(browserAuthSettings.Value.PortPool);
            if (portResult.IsFailed)
            {
                return portResult.ToResult();
            }
            var proxyUri = await proxySettingsProvider.GetProxyUriIfConfiguredAsync();

            // The listener prefix always uses LocalhostAddress while RedirectUri may use the
            // custom name, because the hosts entry resolves that name to the same local address
            // and port.
            var options = new Auth0ClientOptions
            {
                Domain = auth0Options.Value.Domain,
                ClientId = auth0Options.Value.ClientId,
                Browser = new SystemBrowser(listener: listener,
                                            systemBrowserFactory: systemBrowserFactory,
                                            proxyUri: proxyUri,
                                            loopbackListenerPrefix: $"http://{redirectUriMapSettings.Value.LocalhostAddress}:{portResult.Value}"),
                RedirectUri = $"http://{redirectUri}:{portResult.Value}",
                PostLogoutRedirectUri = $"http://{redirectUri}:{portResult.Value}/logout",
                Scope = auth0Options.Value.Scopes,
                BackchannelHandler = await httpClientHandlerProxyConfigurator.CreateClientHandler(),
                RefreshTokenMessageHandler = await httpClientHandlerProxyConfigurator.CreateClientHandler()
            };

            var client = new Auth0Client(options);

            // The audience is passed as an extra authorize parameter; exceptions, including
            // cancellation, come back as a failed result rather than being thrown.
            var loginResult = await Result.Try(async Task<LoginResult> () => await client.LoginAsync(new { audience = auth0Options.Value.Audience }, ct));

            if (loginResult.IsFailed)
            {
                return loginResult;
            }

            // A request cancelled while the login still returned a value is reported as a timeout,
            // and no tokens are stored.
            if (ct.IsCancellationRequested)
            {
                telemetryEngine.TrackEvent("LoginAuthenticationTimeout", loginResult.Errors);
                return Result.Fail("Authentication timed out.");
            }

            // The browser tab is answered before the error check so the user always lands on a
            // page. On success, each RedirectUriSuccessParameters entry becomes a query parameter
            // holding one ID-token claim; for example, ParameterName "n" with ClaimName "name"
            // yields "?n=<name claim>". A duplicate ParameterName makes ToDictionary throw.
            var redirectResult = loginResult.Value.IsError
                ? await listener.RedirectAsync(browserAuthSettings.Value.RedirectUriFailed)
                : await listener.RedirectAsync(QueryHelpers.AddQueryString(browserAuthSettings.Value.RedirectUriSuccess,
                        browserAuthSettings.Value.RedirectUriSuccessParameters.ToDictionary(k => k.ParameterName, k => loginResult.Value.IdentityToken.GetClaimValue(k.ClaimName))));

            if (redirectResult.IsFailed)
            {
                return redirectResult;
            }

            if (loginResult.Value.IsError)
            {
                telemetryEngine.TrackEvent("LoginAuthenticationFailed", new { loginResult.Value.Error });
                return Result.Fail("Auhtentication failed");
            }

            // The refresh token is persisted before the in-memory tokens are set; the result of
            // the write is not checked, so a failed write still ends in a successful login.
            await refreshTokenStorage.WriteAsync(loginResult.Value.RefreshToken);

            IdToken = loginResult.Value.IdentityToken;
            AccessToken = loginResult.Value.AccessToken;
            return loginResult.Value;
        }
        finally
        {
            // Runs on every return path, including the early port failure, so the HTTP listener
            // never outlives the call.
            listener?.Dispose();
        }
    }

    public async Task<Result> LogoutAsync(CancellationToken ct = default)
    {
        // Disposed at the end of the method by the using declaration, whichever return is taken.
        using var listener = serviceProvider.GetRequiredService<ILoopbackListener>();

        var portResult = freePortProvider.GetFreePort(browserAuthSettings.Value.PortPool);
        if (portResult.IsFailed)
        {
            return portResult.ToResult();
        }

        var proxyUri = await proxySettingsProvider.GetProxyUriIfConfiguredAsync();

        // No custom host mapping is attempted for logout; both redirect addresses use
        // LocalhostAddress and the chosen port.
        var options = new Auth0ClientOptions
        {
            Domain = auth0Options.Value.Domain,
            ClientId = auth0Options.Value.ClientId,
            Browser = new SystemBrowser(listener: listener, systemBrowserFactory: systemBrowserFactory, proxyUri: proxyUri),
            RedirectUri = $"http://{redirectUriMapSettings.Value.LocalhostAddress}:{portResult.Value}",
            PostLogoutRedirectUri = $"http://{redirectUriMapSettings.Value.LocalhostAddress}:{portResult.Value}/logout",
            BackchannelHandler = await httpClientHandlerProxyConfigurator.CreateClientHandler(),
            RefreshTokenMessageHandler = await httpClientHandlerProxyConfigurator.CreateClientHandler()
        };

        var client = new Auth0Client(options);

        var logoutResult = await Result.Try(async Task<BrowserResultType> () => await client.LogoutAsync(false, null, ct));

        if (logoutResult.IsFailed)
        {
            return logoutResult.ToResult();
        }

        if (ct.IsCancellationRequested)
        {
            telemetryEngine.TrackEvent("LogoutAuthenticationTimeout", logoutResult.Errors);
            return Result.Fail("Authentication timed out.");
        }

        // The success page is built from claims of the current IdToken, so this has to run before
        // IdToken is cleared below.
        var redirectResult = logoutResult.Value == BrowserResultType.Success
            ? await listener.RedirectAsync(QueryHelpers.AddQueryString(browserAuthSettings.Value.RedirectUriLogoutSuccess,
                            browserAuthSettings.Value.RedirectUriSuccessParameters.ToDictionary(k => k.ParameterName, k => IdToken.GetClaimValue(k.ClaimName))))
            : await listener.RedirectAsync(browserAuthSettings.Value.RedirectUriLogoutFailed);

        if (redirectResult.IsFailed)
        {
            return redirectResult;
        }

        // A non-success browser result leaves the tokens and the stored refresh token untouched.
        if (logoutResult.Value != BrowserResultType.Success)
        {
            telemetryEngine.TrackEvent("LogoutAuthenticationFailed", redirectResult.Errors);
            return Result.Fail("Authentication Failed");
        }

        IdToken = string.Empty;
        AccessToken = string.Empty;

        // Clearing storage as well as the in-memory tokens stops a later LoginSilentAsync from
        // signing the user back in.
        await refreshTokenStorage.ClearAsync();

        return Result.Ok();
    }
    /// <inheritdoc />
    public async Task<Result<RefreshTokenResult>> LoginSilentAsync(CancellationToken ct = default)
    {
        try
        {
            // Blocks with no timeout until any other holder of the machine-wide mutex releases it.
            _mutex.WaitOne();

            var refreshToken = await refreshTokenStorage.ReadAsync();
            if (refreshToken.IsFailed)
            {
                telemetryEngine.TrackEvent("LoginSilentRefreshTokenNotFound", refreshToken.Errors);
                return Result.Fail("Refresh token not found");
            }

            // No browser or redirect URIs are set, since a refresh goes only over the back
            // channel.
            var options = new Auth0ClientOptions
            {
                Domain = auth0Options.Value.Domain,
                ClientId = auth0Options.Value.ClientId,
                Scope = auth0Options.Value.Scopes,
                BackchannelHandler = await httpClientHandlerProxyConfigurator.CreateClientHandler(),
                RefreshTokenMessageHandler = await httpClientHandlerProxyConfigurator.CreateClientHandler()
            };

            var client = new Auth0Client(options);

            var refreshTokenResult = await Result.Try(async Task<RefreshTokenResult> () => await client.RefreshTokenAsync(refreshToken.Value, ct));

            // A rejected token is removed from storage so the same token is not tried again.
            if (refreshTokenResult.IsFailed || refreshTokenResult.Value.IsError)
            {
                telemetryEngine.TrackEvent("LoginSilentCouldNotRefreshToken", refreshTokenResult.Errors);
                await refreshTokenStorage.ClearAsync();
                return Result.Fail("Could not refresh token");
            }

            // The server may omit a new refresh token; in that case the stored one is kept for the
            // next refresh.
            if (refreshTokenResult.Value.RefreshToken is not null)
            {
                await refreshTokenStorage.WriteAsync(refreshTokenResult.Value.RefreshToken);
            }

            AccessToken = refreshTokenResult.Value.AccessToken;
            IdToken = refreshTokenResult.Value.IdentityToken;

            return refreshTokenResult;
        }
        finally
        {
            _mutex.ReleaseMutex();
        }
    }
}
