/*
 * Contract for running a delegate and turning any thrown exception into a failed FluentResults
 * result, with sync and async overloads for actions that return a value or not. The error code and
 * description are passed either as fixed strings or as functions of the caught exception, and
 * properties is optional extra context.
 */
using FluentResults;

namespace ZENLELIX.Core.Infrastructure.FluentResults;

public interface IResultProvider
{
    Task<Result> TryAsync(Func<Task> action, string errorCode, string errorDescription, object properties = null);
    Task<global::FluentResults.Result<T>> TryAsync<T>(Func<Task<T>> action, string errorCode, string errorDescription, object properties = null);

    Task<Result> TryAsync(Func<Task> action, Func<Exception, string> errorCodeFunction,
        Func<Exception, string> errorDescriptionFunction, object properties = null);

    Task<global::FluentResults.Result<T>> TryAsync<T>(Func<Task<T>> action, Func<Exception, string> errorCodeFunction,
        Func<Exception, string> errorDescriptionFunction, object properties = null);

    Result Try(Action action, Func<Exception, string> errorCodeFunction,
        Func<Exception, string> errorDescriptionFunction, object properties = null);

    Result Try(Action action, string errorCode, string errorDescription, object properties = null);
    Result<T> Try<T>(Func<T> action, string errorCode, string errorDescription, object properties = null);
}
