/*
 * Inputs for ExtractExeStep: the executable's path, its file name derived from that path on every
 * read, and the directory to unpack into.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.ExtractExe
{
    public class ExtractExeStepParameters
    {
        public ExtractExeStepParameters(string exePath, string outputDirectory)
        {
            ExePath = exePath;
            OutputDirectory = outputDirectory;
        }

        public string ExePath { get; }
        public string ExeFileName => Path.GetFileName(ExePath);
        public string OutputDirectory { get; }
    }
}
