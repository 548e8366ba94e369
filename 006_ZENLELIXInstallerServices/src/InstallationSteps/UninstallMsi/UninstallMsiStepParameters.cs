/*
 * Directory in which UninstallMsiStep looks for the top-level .msi file to uninstall.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.UninstallMsi
{
    public class UninstallMsiStepParameters
    {
        public UninstallMsiStepParameters(string unpackedLocation)
        {
            UnpackedLocation = unpackedLocation;
        }

        public string UnpackedLocation { get; }
    }
}
