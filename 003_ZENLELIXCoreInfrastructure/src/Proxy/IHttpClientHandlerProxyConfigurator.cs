/*
 * Contract for applying proxy settings to an existing HttpClientHandler or for creating a new
 * configured one.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace ZENLELIX.Core.Infrastructure.Proxy
{
    public interface IHttpClientHandlerProxyConfigurator
    {
        Task Configure(HttpClientHandler httpClientHandler);
        Task<HttpClientHandler> CreateClientHandler();
    }
}
