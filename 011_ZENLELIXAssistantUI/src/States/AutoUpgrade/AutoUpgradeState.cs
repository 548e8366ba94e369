/*
 * States and triggers for the automatic upgrade flow, kept together in one file and namespace.
 * They cover checking for an upgrade, downloading it, applying it, skipping it, and failures along
 * the way.
 */
namespace ZENLELIX.Assistant.UI.States.AutoUpgrade
{
    public enum AutoUpgradeState
    {
        Idle,
        CheckingForUpgrades,
        UpgradeAvailable,
        UpgradeDownloaded,
        UpToDate,
        Failed,
        DownloadingUpgrade,
        Upgrading,
        UpgradeSkipped
    }

    public enum AutoUpgradeTrigger
    {
        StartCheckingForUpgrade,
        UpgradeFound,
        UpgradeNotFound,
        CheckingForUpgradesFailed,
        UpgradeDownloaded,
        UpgradeDownloadingFailed,
        DownloadUpgrade,
        Upgrade,
        UpgradeFailed,
        SkipUpgrade
    }
}
