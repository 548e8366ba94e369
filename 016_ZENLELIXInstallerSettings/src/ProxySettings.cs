/*
 * Optional proxy URI that defaults to null and is not bound by AddZenlelixInstallerSettings.
 */
namespace ZENLELIX.Installer.Settings
{
    public class ProxySettings
    {
        public string? Uri { get; set; }
    }
}
