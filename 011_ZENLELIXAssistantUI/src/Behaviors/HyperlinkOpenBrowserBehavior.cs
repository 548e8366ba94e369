/*
 * On a Hyperlink click, records a telemetry event holding the link's absolute URI and then opens
 * that URI through the shell. The click handler is subscribed on attach and removed on detach.
 */
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Xaml.Behaviors;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;

namespace ZENLELIX.Assistant.UI.Behaviors;

internal class HyperlinkOpenBrowserBehavior : Behavior<Hyperlink>
{
    private Lazy<ITelemetryEngine> _telemetryEngineLazy = new(() => App.Current.Services.GetRequiredService<ITelemetryEngine>());

    protected override void OnAttached()
    {
        AssociatedObject.Click += AssociatedObject_Click;
    }

    private void AssociatedObject_Click(object sender, RoutedEventArgs e)
    {
        // AbsolutePath and AbsoluteUri throw for a relative Uri, so NavigateUri must be absolute.
        if (!string.IsNullOrEmpty(AssociatedObject.NavigateUri.AbsolutePath))
        {
            var data = new Dictionary<string, string>();
            data.TryAdd("HyperLinkOpenBrowser", AssociatedObject.NavigateUri.AbsoluteUri);
            _telemetryEngineLazy.Value.TrackEvent("HyperLinkOpenBrowser", data);

            // UseShellExecute must be true to start a URL rather than an executable. On .NET Core
            // its default is false.
            Process.Start(new ProcessStartInfo(AssociatedObject.NavigateUri.AbsoluteUri)
            {
                UseShellExecute = true
            });
        }
    }

    protected override void OnDetaching()
    {
        AssociatedObject.Click -= AssociatedObject_Click;
    }
}
