/*
 * Checks that the telemetry options bind from their own section, taking the application name from
 * AssistantHost's base settings and the tracker flag from an override added for this test only.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using ZENLELIX.Core.Infrastructure;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Infrastructure;

public class TelemetryTests
{
    [Fact]
    public void The_telemetry_options_come_from_their_own_section()
    {
        using var services = AssistantHost.Build("zenlelix-test-" + Guid.NewGuid().ToString("N"),
            settings: new() { ["ApplicationTelemetryConfiguration:IsStateMachineTrackerEnabled"] = "true" });

        var options = services.GetRequiredService<IOptions<ApplicationTelemetryConfiguration>>().Value;

        Assert.Equal(("Assistant", true), (options.ApplicationName, options.IsStateMachineTrackerEnabled));
    }
}
