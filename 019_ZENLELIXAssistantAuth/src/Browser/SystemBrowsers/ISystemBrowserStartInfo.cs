using System;
using System.Diagnostics;

namespace ZENLELIX.Assistant.Auth.Browser.SystemBrowsers
{
    /*
     * This class provides specific browser info related to starting
     * system browser process
     */
    internal interface ISystemBrowserStartInfo
    {
        /// <summary>
        /// The proxy URI is optional. Null means the browser starts without proxy settings.
        /// </summary>
        ProcessStartInfo GetProcessStartInfo(string exePath, string startUrl, Uri proxyUri = null);

    }
}
