/*
 * Directory whose subdirectories, each named by a dependency code, InstallDependenciesStep
 * installs.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.InstallDependencies
{
	public class InstallDependenciesStepParameters
	{
        public InstallDependenciesStepParameters(string unpackedLocation)
        {
            UnpackedLocation = unpackedLocation;
        }

        public string UnpackedLocation { get; }
    }
}
