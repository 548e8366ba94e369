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
            // The factory's own default primary is a SocketsHttpHandler; an HttpClientHandler takes
            // its place so the proxy can be put on it.
            if (builder.PrimaryHandler is SocketsHttpHandler)
            {
                builder.PrimaryHandler = new HttpClientHandler();
            }
            // Only HttpClientHandler primaries get a proxy; other handler types are left as they
            // are.
            if (builder.PrimaryHandler is HttpClientHandler httpClientHandler)
            {
                // The settings may load asynchronously, so the handler waits for the proxy before
                // it is used; the wait runs off the caller's context so it cannot deadlock on it.
                Task.Run(() => _httpClientHandlerProxyConfigurator.Configure(httpClientHandler)).GetAwaiter().GetResult();
            }
        };
    }
}
