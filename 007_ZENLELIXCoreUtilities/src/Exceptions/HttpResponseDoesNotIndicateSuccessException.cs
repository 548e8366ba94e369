/*
 * Exception for an HTTP response with a non-success status. Uri, StatusCode and Response are set
 * only by the three-argument constructor, which also builds the message from address and code. The
 * other constructors leave them null or 0.
 */
using System;

namespace ZENLELIX.Core.Utilities.Exceptions;
public class HttpResponseDoesNotIndicateSuccessException : Exception
{
    public string Uri { get; }
    public int StatusCode { get; }
    public string? Response { get; }

    public HttpResponseDoesNotIndicateSuccessException()
    {
    }

    public HttpResponseDoesNotIndicateSuccessException(string message)
        : base(message)
    {
    }

    public HttpResponseDoesNotIndicateSuccessException(string message, Exception inner)
        : base(message, inner)
    {
    }

    public HttpResponseDoesNotIndicateSuccessException(string uri, int statusCode, string? response) 
        : base($"Response from {uri} does not indicate success: {statusCode}")
    {
        Uri = uri;
        StatusCode = statusCode;
        Response = response;
    }
}
