/*
 * Loads and stores HTTP proxy settings. The settings live in a protected file named by
 * ApplicationFileNamesSettings, and the proxy user name and password live in the Windows
 * credential store, keyed by the proxy URI. An AsyncLock serialises file and credential access,
 * and each write keeps a copy that later reads return.
 */
using AdysTech.CredentialManager;
using ZENLELIX.Core.Infrastructure.FileProtection;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Infrastructure.Proxy;
using ZENLELIX.Core.Infrastructure.Proxy.Entities;
using FluentResults;
using Microsoft.Extensions.Options;
using Nito.AsyncEx;
using System.Net;
using ZENLELIX.Assistant.Settings;

namespace ZENLELIX.Assistant.Services.Proxy;

internal class ProxySettingsService(
    IProtectedFile<HttpProxySettings> _protectedFile,
    IOptions<ApplicationFileNamesSettings> _applicationFileNamesSettings,
    IResultProvider _resultProvider) : IProxySettingsService, IProxySettingsProvider
{
    private readonly AsyncLock _mutex = new();
    /// <summary>
    /// This is filled only by StoreProxySettingsAsync, so until a store happens every read goes to
    /// the file and the credential store.
    /// </summary>
    private HttpProxySettings? _httpProxySettingsCache;

    public Task<Result<HttpProxySettings>> GetProxySettingsAsync()
    {
        return _resultProvider.TryAsync<HttpProxySettings>(async () =>
        {
            // This check runs before the lock is taken, so a cached value is returned at once.
            if (_httpProxySettingsCache != default) return _httpProxySettingsCache;
            using var _ = await _mutex.LockAsync();
            var protectedFile = await _protectedFile.ReadAsync(_applicationFileNamesSettings.Value.ProxySettingsFilePath);
            // Credentials are looked up only for an enabled proxy that has a URI. If no entry
            // exists, the settings are returned as read.
            if (protectedFile.IsEnabled && protectedFile.Uri is not null)
            {
                var credentials = CredentialManager.GetCredentials(protectedFile.Uri.ToString(), CredentialType.Generic);
                if (credentials != null)
                {
                    protectedFile.UserName = credentials.UserName;
                    protectedFile.Password = credentials.SecurePassword;
                }
            }
            return protectedFile;
        }, "FailedToGetProxySettings", "Could not retrieve proxy settings");
    }

    public Task<Result> StoreProxySettingsAsync(HttpProxySettings proxySettings)
    {
        return _resultProvider.TryAsync(async () =>
        {
            using var _ = await _mutex.LockAsync();
            await _protectedFile.WriteAsync(_applicationFileNamesSettings.Value.ProxySettingsFilePath, proxySettings);
            // The cache is set right after the file write and before credentials are handled, so a
            // later credential failure still leaves the new settings cached.
            _httpProxySettingsCache = proxySettings;
            if (proxySettings.IsEnabled == false) return;
            if (proxySettings.Uri == null) return;
            var credentials = CredentialManager.GetCredentials(proxySettings.Uri.ToString(), CredentialType.Generic);
            // Stored credentials are removed only when an entry exists, the user name is empty and
            // the password is non-null with zero length. In every other case, including when no
            // entry exists, the given user name and password are saved under the URI text.
            if (credentials is not null &&
                String.IsNullOrEmpty(proxySettings.UserName) &&
                proxySettings.Password?.Length == 0)
            {
                CredentialManager.RemoveCredentials(proxySettings.Uri.ToString(), CredentialType.Generic);
            }
            else
            {
                CredentialManager.SaveCredentials(proxySettings.Uri.ToString(), new NetworkCredential
                {
                    UserName = proxySettings.UserName,
                    SecurePassword = proxySettings.Password
                }, CredentialType.Generic, true);
            }
        }, "FailedToSaveProxySettings", "Could not save proxy settings");
    }
}
