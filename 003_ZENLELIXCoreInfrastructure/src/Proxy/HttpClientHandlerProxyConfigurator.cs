/*
 * Applies loaded proxy settings to an HttpClientHandler. Configure leaves the handler untouched
 * when loading fails or the proxy is disabled. Otherwise it installs a WebProxy with the stored
 * address and credentials and turns UseProxy on. CreateClientHandler makes a fresh handler and
 * runs Configure on it.
 */
using System.Net;

namespace ZENLELIX.Core.Infrastructure.Proxy;

internal class HttpClientHandlerProxyConfigurator : IHttpClientHandlerProxyConfigurator
{
    private readonly IProxySettingsProvider _proxySettingsService;

    public HttpClientHandlerProxyConfigurator(IProxySettingsProvider _proxySettingsService)
    {
        this._proxySettingsService = _proxySettingsService;
    }

    public async Task Configure(HttpClientHandler httpClientHandler)
    {
        var settings = await _proxySettingsService.GetProxySettingsAsync();

        if (settings.IsFailed)
        {
            return;
        }

        if (!settings.Value.IsEnabled)
        {
            return;
        }

        // Local addresses bypass the proxy. A credential object is built even when the user name
        // and password are null.
        httpClientHandler.Proxy = new WebProxy(settings.Value.Uri)
        {
            BypassProxyOnLocal = true,
            Credentials = new NetworkCredential(settings.Value.UserName, settings.Value.Password)
        };
        httpClientHandler.UseProxy = true;
    }
    
    public async Task<HttpClientHandler> CreateClientHandler()
    {
        HttpClientHandler httpClientHandler = new();
        await Configure(httpClientHandler);
        
        return httpClientHandler;
    }
}
