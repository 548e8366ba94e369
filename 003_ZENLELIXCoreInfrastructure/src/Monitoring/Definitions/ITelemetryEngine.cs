using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace ZENLELIX.Core.Infrastructure.Monitoring.Definitions
{
    public interface ITelemetryEngine
    {
        /// <summary>
        /// Track custom events that you want to measure in the application.
        /// Combine this with log trace to debug the exceptions further.
        /// Also use this method to track user interactions with the app.
        /// It includes user behavioral data.
        /// </summary>
        void TrackEvent(string eventName, System.Collections.Generic.IDictionary<string, string> properties = null);

        /// <summary>
        /// Use this method to track important lines of code that you to end up in the production logs
        /// </summary>
        void TrackTrace(string message, SeverityLevel severityLevel = SeverityLevel.Information);
        /// <summary>
        /// Records a finished call to an external dependency with its timing and outcome.
        /// </summary>
        void TrackDependency(string dependencyTypeName, string dependencyName, string data, System.DateTimeOffset startTime, System.TimeSpan duration, bool success);
        /// <summary>
        /// Each operation started here should be passed to the matching StopOperation so its
        /// duration is recorded.
        /// </summary>
        IOperationHolder<DependencyTelemetry> StartDependencyOperation(string data, string assemblyName, string operationName);
        IOperationHolder<RequestTelemetry> StartRequestOperation(string operationName);
        void StopOperation(IOperationHolder<DependencyTelemetry> operation);
        void StopOperation(IOperationHolder<RequestTelemetry> operation);
        /// <summary>
        /// Overloads differ only in their defaulted last parameters, so a call with just a name and
        /// null can be ambiguous.
        /// </summary>
        void TrackEvent(string key, System.Collections.Generic.IDictionary<string, string> properties = null, System.Collections.Generic.IDictionary<string, double> metrics = null);
        void TrackButtonClick(string buttonName, System.Collections.Generic.IDictionary<string, string> additionalProperties = null);
        /// <summary>
        /// The object overload is the one the result providers use to attach an exception and
        /// caller properties.
        /// </summary>
        void TrackEvent(string key, object data = null);
        void TrackException(System.Exception exception);
        /// <summary>
        /// ExceptionTelemetry.HandledAt = ExceptionHandledAt.Unhandled indicates application crash. 
        /// Otherwise it is considered as handled exception.
        /// Use this to track the exceptions that causes application crash and need immediate attention ASAP
        /// </summary>
        /// <param name="telemetry">Exception Telemetry contains unique exception id, which can be looked up in the log 
        /// for further debugging in production</param>
        void TrackException(ExceptionTelemetry telemetry);
        /// <summary>
        /// Ends the engine; call at shutdown so buffered telemetry is handled before exit.
        /// </summary>
        void Stop();
    }
}
