/*
 * Subscribes to a Stateless state machine's completed transitions and sends each one to the
 * telemetry engine as an information-level trace. Nothing is sent while tracking is switched off
 * in the telemetry configuration.
 */
using ZENLELIX.Core.Infrastructure;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Extensions.Options;
using Stateless;
using Stateless.Reflection;

namespace ZENLELIX.Assistant.UI.Services;

public class StateMachineTracker<TState, TTrigger> : IStateMachineTracker<TState, TTrigger> where TState : notnull where TTrigger : notnull
{
    private readonly ITelemetryEngine _telemetryEngine;
    private readonly IOptions<ApplicationTelemetryConfiguration> _appConfiguration;

    public StateMachineTracker(ITelemetryEngine telemetryEngine, IOptions<ApplicationTelemetryConfiguration> appConfiguration)
    {
        _telemetryEngine = telemetryEngine;
        _appConfiguration = appConfiguration;
    }

    /// <summary>
    /// Call this before the machine fires triggers, because transitions completed before the
    /// handler is attached are not reported.
    /// </summary>
    public void Track(StateMachine<TState, TTrigger> stateMachine)
    {
        stateMachine.OnTransitionCompleted(transition =>
        {
            var info = stateMachine.GetInfo();

            // The enabled flag is read from the options on every transition, not once at
            // subscription, and GetInfo runs before this check.
            if (_appConfiguration.Value.IsStateMachineTrackerEnabled == false)
            {
                return;
            }

            _telemetryEngine.TrackTrace($"State: {typeof(TState).Name} | Intial State: {info.InitialState} -> Transitioned from {transition.Source} to {transition.Destination} on {transition.Trigger}", SeverityLevel.Information);
        });
    }
}
