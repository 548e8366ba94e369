/*
 * Inputs for InstallMsiStep: the directory whose top-level .msi file is installed, and the
 * arguments passed to the installer.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.InstallMsi
{
    public class InstallMsiStepParameters
    {
        public InstallMsiStepParameters(string unpackedLocation, string arguments)
        {
            UnpackedLocation = unpackedLocation;
            Arguments = arguments;
        }

        public string UnpackedLocation { get; }
        public string Arguments { get; }
    }
}
