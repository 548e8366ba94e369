/*
 * Options bound from the "DependenciesServiceClientSettings" configuration section: request
 * timeout, base URI and current-version path.
 */
namespace ZENLELIX.Installer.Settings
{
    public class DependenciesServiceClientSettings
    {
        public int TimeoutSeconds { get; set; }
        public string BaseUri { get; set; } = string.Empty;
        public string CurrentVersionPath { get; set; } = string.Empty;
    }
}
