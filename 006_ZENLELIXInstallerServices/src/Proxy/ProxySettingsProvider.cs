using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Infrastructure.Proxy.Entities;
using ZENLELIX.Core.Infrastructure.Proxy;
using ZENLELIX.Installer.Settings;
using AdysTech.CredentialManager;
using FluentResults;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace ZENLELIX.Installer.Services.Proxy;

/// <summary>
/// Represents the provider responsible for retrieving proxy settings.
/// </summary>
public class ProxySettingsProvider : IProxySettingsProvider
{
    private IOptions<ProxySettings> _proxySettings;
    private IResultProvider _resultProvider;
    private ILogger<ProxySettingsProvider> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProxySettingsProvider"/> class.
    /// </summary>
    /// <param name="_proxySettings">The proxy settings.</param>
    /// <param name="_resultProvider">The result provider.</param>
    /// <param name="_logger">The logger.</param>
    public ProxySettingsProvider(IOptions<ProxySettings> _proxySettings, IResultProvider _resultProvider, ILogger<ProxySettingsProvider> _logger)
    {
        this._proxySettings = _proxySettings;
        this._resultProvider = _resultProvider;
        this._logger = _logger;
    }

    /// <summary>
    /// Asynchronously retrieves the proxy settings.
    /// </summary>
    /// <returns>A task representing the asynchronous operation. The task result contains the proxy settings.</returns>
    public Task<Result<HttpProxySettings>> GetProxySettingsAsync()
    {
        // The whole lookup runs synchronously inside Try, so any exception, including a malformed
        // Uri, comes back as a failed result coded FailedToGetProxySettings rather than a thrown
        // task.
        return Task.FromResult(_resultProvider.Try(() =>
        {
            var settingsValue = _proxySettings.Value;
            // A missing section or an unset Uri yields default settings, and the credential store
            // is never queried.
            if (settingsValue is null || settingsValue.Uri is null)
            {
                return new HttpProxySettings();
            }

            // The credential is looked up under the proxy Uri string itself as a generic
            // credential, so the stored entry must use exactly the same text as the configured
            // Uri.
            var credentials = CredentialManager.GetCredentials(_proxySettings.Value.Uri, CredentialType.Generic);
            if (credentials is not null)
            {
                _logger.LogInformation($"Getting {_proxySettings.Value.Uri} proxy settings from CredentialManager");

                return new HttpProxySettings(true, new System.Uri(settingsValue.Uri), credentials.UserName, credentials.SecurePassword);
            }

            // A configured proxy with no stored credential is still enabled, just without a user
            // name or password.
            return new HttpProxySettings(true, new System.Uri(settingsValue.Uri));
        },
        "FailedToGetProxySettings", "Could not retrieve proxy settings"));

    }
}
