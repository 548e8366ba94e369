/*
 * Builds the command line that starts Firefox at a URL. Without a proxy it only adds -no-remote,
 * which starts a separate instance. With a proxy, it first runs Firefox to create a named profile.
 * It then writes proxy preferences into that profile's user.js file and returns arguments that
 * select the profile. Each proxied call repeats both steps and overwrites the preferences.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ZENLELIX.Assistant.Auth.Browser.SystemBrowsers
{
    internal class FirefoxBrowserStartInfo : ISystemBrowserStartInfo
    {
        private readonly ILogger<FirefoxBrowserStartInfo> logger;

        private static string CREATE_PROFILE_ARGUMENTS = "-CreateProfile ZenleLixAssistatnt";
        private const string USER_PROFILE_NAME = "ZenleLixAssistatnt";
        private static string PROFILE_DIRECTORY_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox", "Profiles");
        private const string USER_PROFILE_FILE_NAME = "user.js";
        public FirefoxBrowserStartInfo(ILogger<FirefoxBrowserStartInfo> logger)
        {
            this.logger = logger;
        }
        public ProcessStartInfo GetProcessStartInfo(string exePath, string startUrl, Uri proxyUri = null)
        {
            logger.LogInformation($"Getting process start info for firefox browser, path:{exePath}, startUrl {startUrl}, proxyAddress {proxyUri}");
            // The no-proxy path touches no files and never runs a second process.
            if(proxyUri == null)
            {
                return new ProcessStartInfo 
                { 
                    FileName = exePath,
                    Arguments = "-no-remote " + startUrl,
                    UseShellExecute = false
                };
               
            }
            else
            {
                /*
                 * Creating  custom profile only if proxy is set
                 */
                logger.LogInformation("Creating custom firefox profile in " + PROFILE_DIRECTORY_PATH);
                // Blocks until the profile-creation run exits, so the profile folder exists before
                // it is searched for. The ?. skips the wait when Process.Start returns null.
                using (var createProfileProcess = Process.Start(new ProcessStartInfo
                {
                    FileName = exePath,
                    Arguments = CREATE_PROFILE_ARGUMENTS,
                    UseShellExecute = false
                }))
                {
                    createProfileProcess?.WaitForExit();
                }

                // Firefox profile folders end in the profile name, so the first folder under the
                // Profiles directory ending in it, ignoring case, is chosen. First throws when no
                // such folder exists. append: false replaces any earlier user.js.
                using (var outputFile = new StreamWriter(Path.Combine(Directory.GetDirectories(PROFILE_DIRECTORY_PATH).Where(d => d.EndsWith(USER_PROFILE_NAME, StringComparison.OrdinalIgnoreCase)).First(),
                                                                      USER_PROFILE_FILE_NAME),
                                                          append: false))
                {
                    outputFile.WriteLine(@"user_pref(""network.proxy.type"", 1);");
                    outputFile.WriteLine(@"user_pref(""network.proxy.http"", """ + proxyUri.Host + @""");");
                    outputFile.WriteLine(@$"user_pref(""network.proxy.http_port"", {proxyUri.Port});");
                    outputFile.WriteLine(@"user_pref(""network.proxy.ssl"", """ + proxyUri.Host + @""");");
                    outputFile.WriteLine(@$"user_pref(""network.proxy.ssl_port"", {proxyUri.Port});");
                }
                // The URL is quoted here, unlike in the no-proxy arguments.
                return new ProcessStartInfo
                {
                    FileName = exePath,
                    Arguments = $@"-P ""{USER_PROFILE_NAME}"" -no-remote ""{startUrl}""",
                    UseShellExecute = false
                };

            }

        }
    }
}
