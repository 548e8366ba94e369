/*
 * Initialize must run first: it builds a TelemetryClient from the given configuration and then
 * subscribes to TaskScheduler.UnobservedTaskException, and each exception that event carries is
 * tracked as exception telemetry at Error severity.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace ZENLELIX.Core.Infrastructure.Monitoring.Modules;

/// <summary>
/// Reports exceptions of faulted tasks that nobody observed, as the TaskScheduler raises them.
/// </summary>
public class UnobservedExceptionTelemetryModule : ITelemetryModule
{
    private TelemetryClient? _telemetryClient;

    public void Initialize(TelemetryConfiguration configuration)
    {
        _telemetryClient = new TelemetryClient(configuration);
        TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
    }

    private void OnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs args)
    {
        // The ! holds because the handler is subscribed only after Initialize has set the client.
        _telemetryClient!.TrackException(new ExceptionTelemetry(args.Exception) { SeverityLevel = SeverityLevel.Error });
    }
}
