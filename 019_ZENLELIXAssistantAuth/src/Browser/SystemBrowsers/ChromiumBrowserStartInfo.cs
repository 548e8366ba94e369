/*
 * Builds the command line that starts a Chromium-family browser at a URL. When a proxy is given,
 * it adds proxy and profile switches.
 */
using System;
using System.Diagnostics;
using System.IO;
using ZENLELIX.Assistant.Settings;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Assistant.Auth.Browser.SystemBrowsers
{
    internal class ChromiumBrowserStartInfo : ISystemBrowserStartInfo
    {
        /// <summary>
        /// A separate user data directory under Paths.BasePath, used only for proxied launches.
        /// </summary>
        private static string PROXY_USER_DIRECTORY_PATH = Path.Combine(Paths.BasePath, "ChomeProxyProfile");
        private readonly ILogger<ChromiumBrowserStartInfo> logger;

        public ChromiumBrowserStartInfo(ILogger<ChromiumBrowserStartInfo> logger)
        { 
            this.logger = logger;
        }
        /*
         * https://www.chromium.org/developers/design-documents/network-stack/http-proxy
         */
        public ProcessStartInfo GetProcessStartInfo(string exePath, string startUrl, Uri proxyUri = null)
        {
            var proxyArgument = proxyUri != null ? $@"--proxy-server={proxyUri.ToString().TrimEnd('/')} --user-data-dir=""{PROXY_USER_DIRECTORY_PATH}"" --no-first-run" : string.Empty;
            logger.LogInformation($"Getting process start info for chromium browser, path:{exePath}, startUrl {startUrl}, proxyArgument {proxyArgument}");
            return new ProcessStartInfo
                   {
                       FileName = exePath,
                       Arguments = proxyArgument + " " + startUrl,
                       UseShellExecute = false
                   };
        }
    }

}
