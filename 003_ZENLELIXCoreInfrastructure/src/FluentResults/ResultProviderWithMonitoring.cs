/*
 * Wraps delegates exactly as ResultProvider does, with one extra step in every catch handler.
 * After logging, it sends a telemetry event named by the error code that carries the caught
 * exception and the caller's properties object. The returned failure still holds only the
 * description, so the event is where the code, the exception and the extra context stay together.
 * Success paths send nothing. AddApplicationInsights registers this class as IResultProvider after
 * initializing the telemetry engine it needs.
 */
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using FluentResults;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Core.Infrastructure.FluentResults;

public class ResultProviderWithMonitoring : IResultProvider
{
    private ITelemetryEngine _telemetryEngine;
    private ILogger<ResultProviderWithMonitoring> _logger;

    public ResultProviderWithMonitoring(ITelemetryEngine _telemetryEngine,
        ILogger<ResultProviderWithMonitoring> _logger)
    {
        this._telemetryEngine = _telemetryEngine;
        this._logger = _logger;
    }

    public async Task<Result> TryAsync(Func<Task> action, string errorCode, string errorDescription,
        object properties = null)
    {
        var response = await global::FluentResults.Result.Try(action, (ex) =>
        {
            // Logging comes before tracking, so the log entry is written even if TrackEvent
            // throws. A throw from TrackEvent escapes Result.Try to the caller.
            _logger.LogError(ex, ex.Message, errorCode);
            // An anonymous object binds to the TrackEvent(string, object) overload of
            // ITelemetryEngine, not to the dictionary ones. A null properties argument is still
            // sent, as a null OtherProperties member.
            _telemetryEngine.TrackEvent(errorCode, new
            {
                Exception = ex,
                OtherProperties = properties
            });

            return new Error(errorDescription);
        });

        return response;
    }

    public async Task<global::FluentResults.Result<T>> TryAsync<T>(Func<Task<T>> action, string errorCode,
        string errorDescription, object properties = null)
    {
        // The type argument of Result.Try is inferred from the Func<Task<T>> action, which gives
        // the same Result<T> as an explicit Try<T>.
        var response = await global::FluentResults.Result.Try(action, (ex) =>
        {
            _logger.LogError(ex, ex.Message, errorCode);
            _telemetryEngine.TrackEvent(errorCode, new
            {
                Exception = ex,
                OtherProperties = properties
            });

            return new Error(errorDescription);
        });

        return response;
    }

    public async Task<Result> TryAsync(Func<Task> action, Func<Exception, string> errorCodeFunction,
        Func<Exception, string> errorDescriptionFunction, object properties = null)
    {
        var response = await global::FluentResults.Result.Try(action, (ex) =>
        {
            // Both functions run before logging. If either throws, logging and telemetry are
            // skipped and the exception escapes to the caller.
            var errorCode = errorCodeFunction(ex);
            var errorDescription = errorDescriptionFunction(ex);

            _logger.LogError(ex, ex.Message, errorCode);
            _telemetryEngine.TrackEvent(errorCode, new
            {
                Exception = ex,
                OtherProperties = properties
            });

            return new Error(errorDescription);
        });

        return response;
    }

    public async Task<global::FluentResults.Result<T>> TryAsync<T>(Func<Task<T>> action,
        Func<Exception, string> errorCodeFunction, Func<Exception, string> errorDescriptionFunction,
        object properties = null)
    {
        var response = await global::FluentResults.Result.Try(action, (ex) =>
        {
            var errorCode = errorCodeFunction(ex);
            var errorDescription = errorDescriptionFunction(ex);

            _logger.LogError(ex, ex.Message, errorCode);
            _telemetryEngine.TrackEvent(errorCode, new
            {
                Exception = ex,
                OtherProperties = properties
            });

            return new Error(errorDescription);
        });

        return response;
    }

    public Result Try(Action action, Func<Exception, string> errorCodeFunction,
        Func<Exception, string> errorDescriptionFunction, object properties = null)
    {
        // The synchronous overloads keep the same order: log, then track, then return the failure.
        var response = global::FluentResults.Result.Try(action, (ex) =>
        {
            var errorCode = errorCodeFunction(ex);
            var errorDescription = errorDescriptionFunction(ex);

            _logger.LogError(ex, ex.Message, errorCode);
            _telemetryEngine.TrackEvent(errorCode, new
            {
                Exception = ex,
                OtherProperties = properties
            });

            return new Error(errorDescription);
        });

        return response;
    }

    public Result Try(Action action, string errorCode, string errorDescription, object properties = null)
    {
        var response = global::FluentResults.Result.Try(action, (ex) =>
        {
            _logger.LogError(ex, ex.Message, errorCode);
            _telemetryEngine.TrackEvent(errorCode, new
            {
                Exception = ex,
                OtherProperties = properties
            });

            return new Error(errorDescription);
        });

        return response;
    }

    public global::FluentResults.Result<T> Try<T>(Func<T> action, string errorCode, string errorDescription, object properties = null)
    {
        // Example: Try(() => int.Parse("x"), "PARSE", "Bad number") logs the FormatException and
        // sends event PARSE with it. It then returns a failed Result<int> whose error message is
        // Bad number.
        var response = global::FluentResults.Result.Try(action, (ex) =>
        {
            _logger.LogError(ex, ex.Message, errorCode);
            _telemetryEngine.TrackEvent(errorCode, new
            {
                Exception = ex,
                OtherProperties = properties
            });

            return new Error(errorDescription);
        });

        return response;
    }
}
