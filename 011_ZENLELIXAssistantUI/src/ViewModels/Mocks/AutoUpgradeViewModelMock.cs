/*
 * Supplies sample AutoUpgradeViewModel instances, one per upgrade state, with every constructor
 * dependency null and only display properties filled in. Each property builds a new instance on
 * every read, so changes to one sample never carry into the next.
 */
using ZENLELIX.Assistant.UI.Models;
using ZENLELIX.Assistant.UI.States.AutoUpgrade;

namespace ZENLELIX.Assistant.UI.ViewModels.Mocks;

public class AutoUpgradeViewModelMock
{
    public static AutoUpgradeViewModel Mock => new(null, null, null, null, null)
    {
        State = AutoUpgradeState.CheckingForUpgrades,
        AutoUpgradeProgress = new InstallationProgressModel
        {
            InstallationStep = "123"
        }
    };
    
    /// <summary>
    /// Equal current and latest versions go with UpToDate; the available and downloading samples
    /// differ by one patch number.
    /// </summary>
    public static AutoUpgradeViewModel UpToDateMock => new(null, null, null, null, null)
    {
        State = AutoUpgradeState.UpToDate,
        CurrentVersion = "1.0.1",
        LatestVersion = "1.0.1"
    };
    
    /// <summary>
    /// HasInstallationProgress is set, so the progress value of 7 comes with the step text.
    /// </summary>
    public static AutoUpgradeViewModel DownloadingUpgradeMock => new(null, null, null, null, null)
    {
        State = AutoUpgradeState.DownloadingUpgrade,
        CurrentVersion = "1.0.1",
        LatestVersion = "1.0.2",
        AutoUpgradeProgress = new InstallationProgressModel
        {
            HasInstallationProgress = true,
            InstallationStep = "Downloading upgrade",
            InstallationProgress = 7
        }
    };

    public static AutoUpgradeViewModel UpgradeAvailableMock => new(null, null, null, null, null)
    {
        State = AutoUpgradeState.UpgradeAvailable,
        CurrentVersion = "1.0.1",
        LatestVersion = "1.0.2"
    };
    
    public static AutoUpgradeViewModel FailedMock => new(null, null, null, null, null)
    {
        State = AutoUpgradeState.Failed,
        FailureDescription = "Could not upgrade the package"
    };
}
