/*
 * Result of DownloadExeStep: the path the downloader returned for the saved file.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.DownloadExe
{
    public class DownloadExeStepOutput
    {
        public DownloadExeStepOutput(string installerLocation)
        {
            InstallerFilePath = installerLocation;
        }

        public string InstallerFilePath { get; }
    }
}
