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

    /// <summary>
    /// Trigger enum kept in the same file as its state enum.
    /// </summary>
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
