/*
 * Turns a DropDownButtonItem into a link. On attach, the item's Command is replaced with an async
 * command. When Url is set, that command records a telemetry event carrying the URL, asks the
 * proxy settings provider for a configured proxy, and starts the system browser on the URL with
 * that proxy.
 */
using CommunityToolkit.Mvvm.Input;
using ZENLELIX.Assistant.Auth.Interfaces;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Core.Infrastructure.Proxy;
using ZENLELIX.Themes.Common.Controls;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Xaml.Behaviors;
using System.Collections.Generic;
using System.Windows;

namespace ZENLELIX.Assistant.UI.Behaviors;

internal class DropDownItemOpenBrowserBehavior : Behavior<DropDownButtonItem>
{
    /// <summary>
    /// The services are resolved from the application's service provider only on first use of
    /// Value, inside the command, not when the behavior is created.
    /// </summary>
    private Lazy<ITelemetryEngine> _telemetryEngineLazy = new(() => App.Current.Services.GetRequiredService<ITelemetryEngine>());
    private Lazy<ISystemBrowserFactory> _systemBrowserFactory = new(() => App.Current.Services.GetRequiredService<ISystemBrowserFactory>());
    private Lazy<IProxySettingsProvider> _proxySettingsProvider = new(() => App.Current.Services.GetRequiredService<IProxySettingsProvider>());

    public static readonly DependencyProperty UrlProperty =
        DependencyProperty.Register(nameof(Url), typeof(string), typeof(DropDownItemOpenBrowserBehavior), new PropertyMetadata(null));

    public string? Url
    {
        get => (string?)GetValue(UrlProperty);
        set => SetValue(UrlProperty, value);
    }

    /// <summary>
    /// Any Command already set on the item is overwritten here, and nothing in this class restores
    /// it.
    /// </summary>
    protected override void OnAttached()
      => AssociatedObject.Command = new AsyncRelayCommand(async () =>
          {
              // A null or empty Url makes the command return before any service is resolved. No
              // telemetry is sent and no browser is started.
              if (string.IsNullOrEmpty(Url))
              {
                  return;
              }
              _telemetryEngineLazy.Value.TrackEvent("DropDownButtonLinkOpenBrowser",
              new Dictionary<string, string> { { "DropDownButtonLinkOpenBrowser", Url } });

              // The proxy lookup is awaited before the browser starts, so the launch always uses
              // the current proxy setting.
              var proxy = await _proxySettingsProvider.Value.GetProxyUriIfConfiguredAsync();

              _systemBrowserFactory.Value.StartSystemBrowser(Url, proxy);
          });
}
