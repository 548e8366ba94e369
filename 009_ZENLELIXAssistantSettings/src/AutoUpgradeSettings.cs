/*
 * Holds the upgrade flags and a location relative to Paths.BasePath, which FullAutoUpgradeLocation
 * joins onto that base on every read.
 */
using System.IO;

namespace ZENLELIX.Assistant.Settings
{
    public class AutoUpgradeSettings
    {
        public bool InstallDevelop { get; set; }
        public bool InstallPrerelease { get; set; }
        public string AutoUpgradeRelativeLocation { get; set; } = string.Empty;
        /// <summary>
        /// An empty relative location yields the base folder itself.
        /// </summary>
        public string FullAutoUpgradeLocation => Path.Combine(Paths.BasePath, AutoUpgradeRelativeLocation);
        public bool AutomaticUpgradeInstall { get; set; }
        public bool AutomaticUpgradeDownload { get; set; }
    }
}
