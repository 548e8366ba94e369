/*
 * Returns the message of a result's first error, or an empty string when the result has no errors.
 */
using System;
using System.Linq;
using FluentResults;

namespace ZENLELIX.Assistant.UI.Extensions;

public static class ResultExtenstions
{
    public static string Error(this Result result)
    {
        return result.Errors.FirstOrDefault()?.Message ?? String.Empty;
    }

    /// <summary>
    /// Does the same lookup for the generic result type.
    /// </summary>
    public static string Error<T>(this Result<T> result)
    {
        return result.Errors.FirstOrDefault()?.Message ?? String.Empty;
    }
}
