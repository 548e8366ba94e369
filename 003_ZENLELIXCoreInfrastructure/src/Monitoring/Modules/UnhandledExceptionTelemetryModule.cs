using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace ZENLELIX.Core.Infrastructure.Monitoring.Modules;

/// <summary>
/// Reports every exception that reaches the AppDomain unhandled as critical exception telemetry,
/// flushed at once because the process is about to end.
/// </summary>
public class UnhandledExceptionTelemetryModule : ITelemetryModule
{
    private TelemetryClient? _telemetryClient;

    public void Initialize(TelemetryConfiguration configuration)
    {
        _telemetryClient = new TelemetryClient(configuration);
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
    {
        if (args.ExceptionObject is not Exception exception)
        {
            return;
        }

        _telemetryClient!.TrackException(new ExceptionTelemetry(exception) { SeverityLevel = SeverityLevel.Critical });
        _telemetryClient.Flush();
    }
}
