/*
 * Runs the caller's delegate through FluentResults Result.Try. That call catches any exception the
 * delegate throws, or any fault of the awaited task, and returns a failed result instead of
 * rethrowing. Each catch handler logs the exception at Error level and returns an Error that
 * carries only the description. Callers therefore see the description, while the exception and
 * code go only to the log. On success the result is ok, and the generic overloads also carry the
 * value.
 */
using FluentResults;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Core.Infrastructure.FluentResults;

public class ResultProvider : IResultProvider
{
    private ILogger<ResultProvider> _logger;

    public ResultProvider(ILogger<ResultProvider> _logger)
    {
        this._logger = _logger;
    }

    public async Task<Result> TryAsync(Func<Task> action, string errorCode, string errorDescription,
        object properties = null)
    {
        // Example: if the action throws InvalidOperationException, the result has IsFailed true
        // and one Error whose Message is errorDescription.
        var response = await global::FluentResults.Result.Try(action, (ex) =>
        {
            // ex.Message serves as the log message template, and errorCode is passed as a template
            // argument.
            _logger.LogError(ex, ex.Message, errorCode);

            return new Error(errorDescription);
        });

        return response;
    }

    public async Task<global::FluentResults.Result<T>> TryAsync<T>(Func<Task<T>> action, string errorCode,
        string errorDescription, object properties = null)
    {
        var response = await global::FluentResults.Result.Try<T>(action, (ex) =>
        {
            _logger.LogError(ex, ex.Message, errorCode);

            return new Error(errorDescription);
        });

        return response;
    }

    public async Task<Result> TryAsync(Func<Task> action, Func<Exception, string> errorCodeFunction,
        Func<Exception, string> errorDescriptionFunction, object properties = null)
    {
        var response = await global::FluentResults.Result.Try(action, (ex) =>
        {
            // Both functions run inside the catch handler, code first. If either throws, that
            // exception escapes Result.Try to the caller instead of becoming a failed result.
            var errorCode = errorCodeFunction(ex);
            var errorDescription = errorDescriptionFunction(ex);

            _logger.LogError(ex, ex.Message, errorCode);

            return new Error(errorDescription);
        });

        return response;
    }

    public async Task<global::FluentResults.Result<T>> TryAsync<T>(Func<Task<T>> action,
        Func<Exception, string> errorCodeFunction, Func<Exception, string> errorDescriptionFunction,
        object properties = null)
    {
        var response = await global::FluentResults.Result.Try<T>(action, (ex) =>
        {
            var errorCode = errorCodeFunction(ex);
            var errorDescription = errorDescriptionFunction(ex);

            _logger.LogError(ex, ex.Message, errorCode);

            return new Error(errorDescription);
        });

        return response;
    }

    public Result Try(Action action, Func<Exception, string> errorCodeFunction,
        Func<Exception, string> errorDescriptionFunction, object properties = null)
    {
        // The synchronous overloads behave like the async ones but wrap the Action or Func
        // directly, with no awaiting.
        var response = global::FluentResults.Result.Try(action, (ex) =>
        {
            var errorCode = errorCodeFunction(ex);
            var errorDescription = errorDescriptionFunction(ex);

            _logger.LogError(ex, ex.Message, errorCode);

            return new Error(errorDescription);
        });

        return response;
    }

    public Result Try(Action action, string errorCode, string errorDescription, object properties = null)
    {
        var response = global::FluentResults.Result.Try(action, (ex) =>
        {
            _logger.LogError(ex, ex.Message, errorCode);

            return new Error(errorDescription);
        });

        return response;
    }

    public global::FluentResults.Result<T> Try<T>(Func<T> action, string errorCode, string errorDescription, object properties = null)
    {
        var response = global::FluentResults.Result.Try<T>(action, (ex) =>
        {
            _logger.LogError(ex, ex.Message, errorCode);

            return new Error(errorDescription);
        });

        return response;
    }
}
