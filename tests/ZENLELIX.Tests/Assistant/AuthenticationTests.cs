/*
 * Signs in end to end, with the Auth0 domain and the products service pointed at the local machine
 * and the system browser replaced. It then checks the identity the Assistant keeps, the redirect
 * the browser receives and the account the products request carries.
 */
using System.Net;
using FluentResults;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Auth.Interfaces;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Assistant;

public class AuthenticationTests
{
    /// <summary>
    /// Plays the system browser: opens the start URL and keeps the answer, without following it.
    /// </summary>
    private sealed class Browser : ISystemBrowserFactory
    {
        public Task<HttpResponseMessage>? Visit { get; private set; }

        public Result StartSystemBrowser(string startUrl, Uri? proxyUri = null)
        {
            // Redirects are not followed, so Visit ends with the 302 itself and its Location
            // header. The request is started but not awaited, because StartSystemBrowser returns
            // at once; the test awaits it after LoginAsync has returned.
            Visit = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }).GetAsync(startUrl);
            return Result.Ok();
        }
    }

    [Fact]
    public async Task Sign_in_shows_the_success_page_and_the_products_requests_carry_the_account()
    {
        using var http = new LocalHttpServer { Answer = _ => (200, """{ "products": [] }""") };
        var browser = new Browser();
        const string successPage = "http://localhost:5080/assistant/login-success";
        // Claim "email" is mapped to the query parameter "email" on the success redirect, which
        // the assertions on the browser's answer check. The two pool ports are bound as array
        // entries 0 and 1.
        using var services = AssistantHost.Build("zenlelix-test-" + Guid.NewGuid().ToString("N"), http.BaseUri,
            replace: s => s.AddSingleton<ISystemBrowserFactory>(browser),
            settings: new()
            {
                ["Auth0Settings:Domain"] = "localhost:5443",
                ["Auth0Settings:ClientId"] = "zenlelix-assistant",
                ["BrowserAuthenticationSettings:PortPool:0"] = "49215",
                ["BrowserAuthenticationSettings:PortPool:1"] = "49216",
                ["BrowserAuthenticationSettings:RedirectUriSuccess"] = successPage,
                ["BrowserAuthenticationSettings:RedirectUriSuccessParameters:0:ClaimName"] = "email",
                ["BrowserAuthenticationSettings:RedirectUriSuccessParameters:0:ParameterName"] = "email",
                ["RedirectUriMapSettings:LocalhostAddress"] = "127.0.0.1",
                ["RedirectUriMapSettings:CustomRedirectUri"] = "zenlelix-assistant.localhost",
            });
        var authentication = services.GetRequiredService<IAuthenticationService>();

        // Thirty seconds bound the login, so a callback that never arrives fails the test instead
        // of hanging it.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var login = await authentication.LoginAsync(cts.Token);

        Assert.True(login.IsSuccess, string.Join("; ", login.Errors));
        Assert.Equal(Environment.UserName, authentication.UserName);
        // For example, user "User" on machine "HOST" gives "user@host".
        Assert.Equal($"{Environment.UserName}@{Environment.MachineName}".ToLowerInvariant(), authentication.UserEmail);
        Assert.NotEmpty(authentication.AccessToken);
        var answer = await browser.Visit!;
        Assert.Equal(HttpStatusCode.Redirect, answer.StatusCode);
        // GetLeftPart(UriPartial.Path) drops the query, so only the scheme, host, port and path
        // are compared.
        Assert.Equal(successPage, answer.Headers.Location!.GetLeftPart(UriPartial.Path));
        Assert.Equal(authentication.UserEmail, QueryHelpers.ParseQuery(answer.Headers.Location.Query)["email"].ToString());

        await services.GetRequiredService<IUserProductsServiceClient>().GetAsync();
        // Assert.Single requires that exactly one request reached the local server. Its "m"
        // parameter names the account as "local|" followed by the user name.
        Assert.Equal("local|" + Environment.UserName, QueryHelpers.ParseQuery(Assert.Single(http.Requests).Query)["m"].ToString());
    }
}
