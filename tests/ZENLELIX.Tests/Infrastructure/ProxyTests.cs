/*
 * Checks that the global HTTP proxy registration builds handlers whose proxy follows the current
 * settings. An enabled proxy gives a WebProxy with its address and credentials; a disabled proxy
 * or unreadable settings give no proxy. Each CreateClientHandler call reads the static
 * Settings.Current, so the test sets it before every call.
 */
using System.Net;
using FluentResults;
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Core.Infrastructure.Extensions;
using ZENLELIX.Core.Infrastructure.Proxy;
using ZENLELIX.Core.Infrastructure.Proxy.Entities;

namespace ZENLELIX.Tests.Infrastructure;

public class ProxyTests
{
    public sealed class Settings : IProxySettingsProvider
    {
        public static Result<HttpProxySettings> Current { get; set; } = new HttpProxySettings();
        public async Task<Result<HttpProxySettings>> GetProxySettingsAsync()
        {
            await Task.Delay(50); // read as from a file: completes later
            return Current;
        }
    }

    [Fact]
    public async Task Only_an_enabled_proxy_that_could_be_read_is_put_on_the_handler()
    {
        var services = new ServiceCollection().AddGlobalHttpProxy<Settings>().AddHttpClient().BuildServiceProvider();
        var configurator = services.GetRequiredService<IHttpClientHandlerProxyConfigurator>();

        // NetworkCredential turns the plain password into the SecureString the settings take; the
        // assertions read it back through the proxy credentials.
        Settings.Current = new HttpProxySettings(true, new Uri("http://localhost:3128"), "user", new NetworkCredential("", "secret").SecurePassword);
        var enabled = await configurator.CreateClientHandler();
        // Every client from the factory has the proxy on its handler once the handler is built.
        HttpMessageHandler? fromFactory = services.GetRequiredService<IHttpMessageHandlerFactory>().CreateHandler("any");
        while (fromFactory is DelegatingHandler delegating) fromFactory = delegating.InnerHandler;
        // Unwrapping the DelegatingHandler chain reaches the primary handler the factory built,
        // which is where the proxy must be set.
        Assert.IsType<WebProxy>(Assert.IsType<HttpClientHandler>(fromFactory).Proxy);
        Settings.Current = new HttpProxySettings(false, new Uri("http://localhost:3128"));
        var disabled = await configurator.CreateClientHandler();
        Settings.Current = Result.Fail("unreadable");
        var failed = await configurator.CreateClientHandler();

        var proxy = Assert.IsType<WebProxy>(enabled.Proxy);
        // Besides the address, the proxy must be bypassed for local addresses.
        Assert.Equal((new Uri("http://localhost:3128"), true), (proxy.Address, proxy.BypassProxyOnLocal));
        Assert.Equal(("user", "secret"), (((NetworkCredential)proxy.Credentials!).UserName, ((NetworkCredential)proxy.Credentials!).Password));
        Assert.Null(disabled.Proxy);
        // A failed settings result gives a handler without a proxy instead of an exception.
        Assert.Null(failed.Proxy);
    }
}
