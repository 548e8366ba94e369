/*
 * Contract for loading proxy settings as a FluentResults result. The default method yields the
 * proxy URI only when loading succeeds and the proxy is enabled, and otherwise null.
 */
using ZENLELIX.Core.Infrastructure.Proxy.Entities;
using FluentResults;

namespace ZENLELIX.Core.Infrastructure.Proxy;

public interface IProxySettingsProvider
{
    Task<Result<HttpProxySettings>> GetProxySettingsAsync();
    async Task<Uri> GetProxyUriIfConfiguredAsync()
    {
        var result = await GetProxySettingsAsync();

        if (result.IsFailed)
        {
            return null;
        }

        return result.Value.IsEnabled ? result.Value.Uri : null;
    }
}
