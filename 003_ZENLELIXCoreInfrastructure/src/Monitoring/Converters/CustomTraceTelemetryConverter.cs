/*
 * Converts Serilog log events with the base trace converter, then gives each result the engine
 * client's operation parent id so that log traces join the rest of the run's telemetry.
 */
using Microsoft.ApplicationInsights.Channel;
using Serilog.Events;
using Serilog.Sinks.ApplicationInsights.TelemetryConverters;

namespace ZENLELIX.Core.Infrastructure.Monitoring.Converters;

public class CustomTraceTelemetryConverter : TraceTelemetryConverter
{
    public override IEnumerable<ITelemetry> Convert(LogEvent logEvent, IFormatProvider formatProvider)
    {
        var telemetries = base.Convert(logEvent, formatProvider);

        foreach (var telemetry in telemetries)
        {
            // TelemetryEngine.Initialize must already have created TelemetryClient with
            // Application Insights enabled, since it is dereferenced here without a null check.
            // The id is read lazily, as each item is enumerated.
            telemetry.Context.Operation.ParentId = TelemetryEngine.Instance.TelemetryClient.Context.Operation.ParentId;
            yield return telemetry;
        }
    }
}
