/*
 * Exception for a response whose headers carry no content length. Uri is filled only by the
 * single-string constructor, which treats its argument as the address.
 */
using System;

namespace ZENLELIX.Core.Utilities.Exceptions;

public class ContentLengthNotIncludedException : Exception
{
    public string Uri { get; }

    public ContentLengthNotIncludedException()
    {
    }

    public ContentLengthNotIncludedException(string message, Exception inner)
        : base(message, inner)
    {
    }

    public ContentLengthNotIncludedException(string uri) : base($"Content length not found in response headers from {uri}")
    {
        Uri = uri;
    }
}
