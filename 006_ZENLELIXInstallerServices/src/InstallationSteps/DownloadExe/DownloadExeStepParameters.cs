/*
 * Inputs for DownloadExeStep: source URI, target file, expected length and the HttpClient to use.
 * DownloadFileName is the URI's last segment, so "files/setup.exe" gives "setup.exe", and it names
 * the file in progress messages.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.DownloadExe
{
    public class DownloadExeStepParameters
    {
        public DownloadExeStepParameters(string downloadUri, string targetFile, long contentLength, HttpClient httpClient)
        {
            DownloadUri = downloadUri;
            HttpClient = httpClient;
            TargetFile = targetFile;
            ContentLength = contentLength;
            DownloadFileName = Path.GetFileName(downloadUri);
        }

        public string DownloadUri { get; }
        public HttpClient HttpClient { get; }
        public string TargetFile { get; }
        public string DownloadFileName;
        public long ContentLength { get; set; }
    }
}
