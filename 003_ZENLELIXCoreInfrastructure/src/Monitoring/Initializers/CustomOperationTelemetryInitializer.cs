/*
 * Copies the engine client's operation parent id, which is the session id, onto each item. While
 * TelemetryClient is null, ParentId is set to null.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace ZENLELIX.Core.Infrastructure.Monitoring.Initializers;

public class CustomOperationTelemetryInitializer : ITelemetryInitializer
{
    public void Initialize(ITelemetry telemetry)
    {
        telemetry.Context.Operation.ParentId = TelemetryEngine.Instance.TelemetryClient?.Context.Operation.ParentId;
    }
}
