/*
 * Stamps every telemetry item with the singleton's client name as user id and its identifier as
 * authenticated user id. The values are read on each call, so a later SetClient affects only later
 * items.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace ZENLELIX.Core.Infrastructure.Monitoring.Initializers;

public class ClientAwareTelemetryInitializer : ITelemetryInitializer
{
    public void Initialize(ITelemetry telemetry)
    {
        telemetry.Context.User.Id = ClientAwareTelemetry.Instance.ClientName;
        telemetry.Context.User.AuthenticatedUserId = ClientAwareTelemetry.Instance.ClientEmail;
    }
}
