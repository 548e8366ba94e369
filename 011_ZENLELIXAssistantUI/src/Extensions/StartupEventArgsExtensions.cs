/*
 * Reads a product name and version from the query string of an absolute URI passed as the first
 * startup argument.
 */
using System;
using System.Windows;

namespace ZENLELIX.Assistant.UI.Extensions
{
    public static class StartupEventArgsExtensions
    {
        public static bool TryGetUriParameter(this StartupEventArgs startupEventArgs, out string productName,
            out string productVersion)
        {
            productName = null;
            productVersion = null;
            // Only Args[0] is checked; if it is absent or not an absolute URI, the method returns
            // false with both outputs null.
            if (startupEventArgs.Args.Length == 0 ||
                !Uri.TryCreate(startupEventArgs.Args[0], UriKind.Absolute, out var uri))
            {
                return false;
            }

            var querystringNameValues = System.Web.HttpUtility.ParseQueryString(uri.Query);

            // A missing query key yields null while the method still returns true; a query of
            // ?product=A&version=2 gives A and 2.
            productName = querystringNameValues["product"];
            productVersion = querystringNameValues["version"];

            return true;
        }
    }
}
