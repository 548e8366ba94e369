using Microsoft.Extensions.Http;

namespace ZENLELIX.Core.Infrastructure.Proxy;

internal class HttpProxyMessageHandlerFilter : IHttpMessageHandlerBuilderFilter
{
    private readonly IHttpClientHandlerProxyConfigurator _httpClientHandlerProxyConfigurator;

    public HttpProxyMessageHandlerFilter(IHttpClientHandlerProxyConfigurator _httpClientHandlerProxyConfigurator)
    {
        this._httpClientHandlerProxyConfigurator = _httpClientHandlerProxyConfigurator;
    }
    
    
    public Action<HttpMessageHandlerBuilder> Configure(Action<HttpMessageHandlerBuilder> next)
    {
        return builder =>
        {
            // The rest of the chain runs first, so the primary handler exists before the proxy is
            // applied.
            next(builder);
            // Only HttpClientHandler primaries get a proxy; other handler types are left as they
            // are.
            if (builder.PrimaryHandler is HttpClientHandler httpClientHandler)
            {
                _httpClientHandlerProxyConfigurator.Configure(httpClientHandler);
            }
        };
    }
}
