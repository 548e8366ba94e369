/*
 * Paths that CleanInstallationFilesStep removes: the unpack directory, deleted recursively, and
 * the installer file, deleted on its own.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.FileManagement;

internal class CleanInstallationFilesStepParameters
{
    public CleanInstallationFilesStepParameters(string productUnpackDirectory, string productInstallerFilePath)
    {
        ProductUnpackDirectory = productUnpackDirectory;
        ProductInstallerFilePath = productInstallerFilePath;
    }

    public string ProductUnpackDirectory { get; }
    public string ProductInstallerFilePath { get; }
}
