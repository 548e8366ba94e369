/*
 * Holds bindable installation status for the UI: the current step text, its phase, a progress
 * value and a flag for whether progress is shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZENLELIX.Assistant.UI.Models;

public partial class InstallationProgressModel : ObservableObject
{
    [ObservableProperty]
    private string _installationStep;
    [ObservableProperty]
    private int _installationProgress;
    [ObservableProperty]
    private bool _hasInstallationProgress;
    [ObservableProperty]
    private string _installationStepPhase;

    /// <summary>
    /// Starts a new step with progress hidden; the phase defaults to empty, and
    /// InstallationProgress keeps its previous value here and in Reset.
    /// </summary>
    public void SetUp(string installationStep, string installationStepPhase = "")
    {
        InstallationStep = installationStep;
        InstallationStepPhase = installationStepPhase;
        HasInstallationProgress = false;
    }

    public void Reset()
    {
        InstallationStep = string.Empty;
        InstallationStepPhase = string.Empty;
        HasInstallationProgress = false;
    }
}
