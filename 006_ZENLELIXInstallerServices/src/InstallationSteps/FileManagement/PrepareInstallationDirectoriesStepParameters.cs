/*
 * Paths for PrepareInstallationDirectoriesStep: the unpack directory, which it deletes if present,
 * and the download directory, which it creates if missing.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.FileManagement;

internal class PrepareInstallationDirectoriesStepParameters
{
    public PrepareInstallationDirectoriesStepParameters(string productUnpackDirectory, string productDownloadDirectory)
    {
        ProductUnpackDirectory = productUnpackDirectory;
        ProductDownloadDirectory = productDownloadDirectory;
    }

    public string ProductUnpackDirectory { get; }
    public string ProductDownloadDirectory { get; }
}
