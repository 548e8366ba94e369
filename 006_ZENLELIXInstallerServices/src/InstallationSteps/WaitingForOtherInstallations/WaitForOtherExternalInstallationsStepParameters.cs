namespace ZENLELIX.Installer.Services.InstallationSteps.WaitingForOtherInstallations;

/// <summary>
/// Represents the parameters for the WaitForOtherExternalInstallationsStep.
/// </summary>
internal class WaitForOtherExternalInstallationsStepParameters
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WaitForOtherExternalInstallationsStepParameters"/> class.
    /// </summary>
    public WaitForOtherExternalInstallationsStepParameters()
    {

    }
}
