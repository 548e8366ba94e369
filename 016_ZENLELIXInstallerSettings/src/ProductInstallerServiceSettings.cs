/*
 * Holds the download folder setting, resolved against the installer's base path.
 */
using System.IO;

namespace ZENLELIX.Installer.Settings
{
    public class ProductInstallerServiceSettings
    {
        public string DownloadRelativeLocation { get; set; } = string.Empty;

        public string FullDownloadLocation
        {
            // An empty value yields BasePath itself, and a rooted value replaces BasePath, as
            // Path.Combine does.
            get { return Path.Combine(Paths.BasePath, DownloadRelativeLocation); }

        }
    }
}
