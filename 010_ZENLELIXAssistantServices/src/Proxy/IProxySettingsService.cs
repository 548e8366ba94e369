/*
 * Extends the proxy settings provider with async storing of HTTP proxy settings, reported as a
 * Result.
 */
using ZENLELIX.Core.Infrastructure.Proxy;
using ZENLELIX.Core.Infrastructure.Proxy.Entities;
using FluentResults;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.Proxy;

public interface IProxySettingsService : IProxySettingsProvider
{
    Task<Result> StoreProxySettingsAsync(HttpProxySettings proxySettings);
}
