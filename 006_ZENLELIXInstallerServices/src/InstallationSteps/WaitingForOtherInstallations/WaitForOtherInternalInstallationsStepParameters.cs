using System;
using System.Threading.Tasks;

namespace ZENLELIX.Installer.Services.InstallationSteps.WaitingForOtherInstallations;

/// <summary>
/// Represents the parameters for the WaitForOtherInternalInstallationsStep.
/// </summary>
public class WaitForOtherInternalInstallationsStepParameters
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WaitForOtherInternalInstallationsStepParameters"/> class.
    /// </summary>
    /// <param name="execute">The execute delegate.</param>
    public WaitForOtherInternalInstallationsStepParameters(Func<Task> execute)
    {
        // The delegate is stored and not run here; it runs later, only once the machine-wide
        // semaphore has been acquired.
        Execute = execute;
    }

    /// <summary>
    /// Gets the execute delegate.
    /// </summary>
    public Func<Task> Execute { get; }
}
