/*
 * Reads and writes user settings in the packaged app's local settings store. Packaging is detected
 * once, by whether the auto-upgrade service can report a current package version. GetValue and
 * SetValue both check this first, so an unpackaged app drops every write and every read returns
 * its default.
 */
using System;
using ZENLELIX.Assistant.UI.ViewModels;
using ZENLELIX.Assistant.RuntimeSettings;
using Microsoft.Extensions.Logging;
using Windows.Storage;
using FluentResults;
using System.Text.Json;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.AutoUpgrade;

namespace ZENLELIX.Assistant.UI.Services;

internal class RuntimeSettingsService : IRuntimeSettingsService
{
    private readonly ILogger<RuntimeSettingsService> _logger;

    private readonly Lazy<bool> _isPackaged;

    public RuntimeSettingsService(IAutoUpgradeService _autoUpgradeService, ILogger<RuntimeSettingsService> _logger)
    {
        this._logger = _logger;

        // Lazy defers the package-version lookup until the first setting access and then caches
        // the result.
        _isPackaged = new Lazy<bool>(
            () => _autoUpgradeService.GetCurrentPackageVersion().IsSuccess
            );
    }

    public bool HasUacRights
    {
        get => GetValue(nameof(HasUacRights), defaultValue: false);
        set => SetValue(nameof(HasUacRights), value);
    }

    public int ThemeType
    {
        get => GetValue(nameof(ThemeType), defaultValue: 0);
        set => SetValue(nameof(ThemeType), value);
    }

    private void SetValue(string key, object value)
    {
        if (!_isPackaged.Value)
        {
            return;
        }

        _logger.LogDebug($"Runtime setting changed. {key}: {value}.");
        ApplicationData.Current.LocalSettings.Values[key] = value;
    }

    private T GetValue<T>(string key, T defaultValue)
    {
        if (!_isPackaged.Value)
        {
            return defaultValue;
        }

        if (ApplicationData.Current.LocalSettings.Values.TryGetValue(key, out var value))
        {
            // The cast throws if the stored value's type differs from T, for example an int stored
            // under a key that is read as bool.
            return (T)value;
        }

        return defaultValue;
    }
}
