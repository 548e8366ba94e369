/*
 * Contract for downloading a URI into a directory with progress and returning the written file's
 * path, plus pause and resume members.
 */
namespace ZENLELIX.Core.Utilities.FileDownloading;
public interface IFileDownloader
{
    public Task<string> DownloadFileAsync(
            HttpClient client,
            string uri,
            string targetLocation,
            IProgress<int> progress,
            long knownContentLength = 0,
            bool skipIfFileExists = false,
            CancellationToken ct = default);
    public Task Pause();
    public Task Resume();
}
