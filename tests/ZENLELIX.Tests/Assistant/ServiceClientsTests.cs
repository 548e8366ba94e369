/*
 * Checks two parts of the Assistant's HTTP layer against a local server. The first test goes
 * through a full AssistantHost container. In it, a token the service accepts must travel with the
 * next products request, and after a rejection the next request must carry none. The second test
 * builds the request logger directly around a recording ILogger and checks that only the
 * configured confidential query parameters are hidden.
 */
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ZENLELIX.Assistant.Auth.PersonalAccessToken;
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Assistant.Utilities.Extensions;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Assistant;

public class ServiceClientsTests
{
    private const string Products = """{ "contactName": "Jane", "products": [ { "Item Class": "Tool", "Version": "5", "Minor Version": "5.2" } ] }""";

    /// <summary>
    /// Returns null when the parameter is absent; several values under one name come back
    /// comma-joined by StringValues.
    /// </summary>
    private static string? Query(Uri url, string name) => QueryHelpers.ParseQuery(url.Query).TryGetValue(name, out var value) ? value.ToString() : null;

    [Fact]
    public async Task An_accepted_personal_access_token_goes_with_every_products_request()
    {
        // The token endpoint returns a contact name only for pat=good; any other token gets an
        // empty object, which the service must report as a failure. Every other path gets the
        // products body.
        using var http = new LocalHttpServer
        {
            Answer = request => request.Url!.AbsolutePath switch
            {
                "/pat" => (200, Query(request.Url, "pat") == "good" ? """{ "contactName": "Jane" }""" : "{}"),
                _ => (200, Products),
            },
        };
        using var services = AssistantHost.Build("zenlelix-test-" + Guid.NewGuid().ToString("N"), http.BaseUri);
        var tokens = services.GetRequiredService<IPersonalAccessTokenService>();

        var accepted = await tokens.GetUserNameByPersonalAccessToken("good");
        var products = await services.GetRequiredService<IUserProductsServiceClient>().GetAsync();
        var rejected = await tokens.GetUserNameByPersonalAccessToken("bad");
        await services.GetRequiredService<IAllProductsServiceClient>().GetAsync();

        Assert.Equal("Jane", accepted.Value);
        Assert.Equal("Tool", products.Products.Single().ProductName);
        Assert.True(rejected.IsFailed);
        var requests = http.Requests.ToList();
        // The order of calls matters: each product request is checked against the token state left
        // by the token check just before it.
        Assert.Equal(["/pat", "/user-products", "/pat", "/all-products"], requests.Select(r => r.AbsolutePath));
        Assert.Equal("good", Query(requests[1], "pat"));
        // After the rejected token, the all-products request must carry no pat parameter at all,
        // not the earlier good one.
        Assert.Null(Query(requests[3], "pat"));
    }

    private sealed class Lines : ILogger<HttpClientConfidentialLogger>
    {
        public List<string> Written { get; } = new();
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
        public bool IsEnabled(LogLevel logLevel) => true;
        /// <summary>
        /// IsEnabled always answers true, so every level is recorded and a missing line can only
        /// come from the logger itself.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) => Written.Add(formatter(state, exception));
    }

    [Fact]
    public void Request_logs_mask_the_confidential_parameters_only()
    {
        var lines = new Lines();
        var logger = new HttpClientConfidentialLogger(lines, Options.Create(new HttpConfidentialClientLoggerSettings { ConfidentialUriParameters = ["pat", "at"] }));

        logger.LogRequestStart(new HttpRequestMessage(HttpMethod.Get, "http://localhost/products?pat=secret-pat&at=secret-token&page=2"));

        var line = Assert.Single(lines.Written);
        Assert.DoesNotContain("secret", line);
        Assert.Contains("pat=***", line);
        Assert.Contains("page=2", line);
    }
}
