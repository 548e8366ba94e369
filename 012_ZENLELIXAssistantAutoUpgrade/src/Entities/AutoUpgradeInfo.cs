/*
 * Carries the chosen package type, its version, the installed version and the download link.
 * ShouldDownload is the real test, because LatestVersion can equal or trail CurrentVersion when
 * nothing newer was found.
 */
namespace ZENLELIX.Assistant.AutoUpgrade.Entities;

public class AutoUpgradeInfo
{
    public AutoUpgradeInfo(PackageType packageType, Version latestVersion, Version currentVersion, string installerDownloadUri)
    {
        this.PackageType = packageType;
        this.LatestVersion = latestVersion;
        this.CurrentVersion = currentVersion;
        this.InstallerDownloadUri = installerDownloadUri;
    }

    public PackageType PackageType { get; }

    public Version LatestVersion { get; }

    public Version CurrentVersion { get; }

    public string InstallerDownloadUri { get; }

    public bool ShouldDownload => LatestVersion > CurrentVersion;
}
