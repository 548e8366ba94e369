/*
 * Declares three exception types, each with the usual empty, message, and message-plus-inner
 * constructors and no state of its own.
 */
using System;

namespace ZENLELIX.Assistant.Auth.Exceptions
{
    public class ListenerNotInitializedException : Exception
    {
        public ListenerNotInitializedException()
        { }

        public ListenerNotInitializedException(string message)
            : base(message)
        { }

        public ListenerNotInitializedException(string message, Exception inner)
            : base(message, inner)
        { }
    }

    public class DefaultBrowserNotFound : Exception
    {
        public DefaultBrowserNotFound()
        { }

        public DefaultBrowserNotFound(string message)
            : base(message)
        { }

        public DefaultBrowserNotFound(string message, Exception inner)
            : base(message, inner)
        { }
    }
    /// <summary>
    /// Thrown by PersonalAccessTokenService inside its TryAsync wrapper when validation returns no
    /// object or an empty contact name. It is raised only after ValidatedPat has been cleared.
    /// </summary>
    public class UnauthorizedPersonalAccessTokenException : Exception
    {
        public UnauthorizedPersonalAccessTokenException()
        { }

        public UnauthorizedPersonalAccessTokenException(string message)
            : base(message)
        { }

        public UnauthorizedPersonalAccessTokenException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
