/*
 * Downloads one HTTP resource into a directory, streaming the body to a file while reporting
 * percent progress. Only the headers are awaited first, so a failed status or an already-present
 * file is handled before the body is read. The expected size comes from Content-Length, or from
 * the caller's value when the header is absent or not positive. That size drives both the skip
 * check and the progress percentages.
 */
using ZENLELIX.Core.Utilities.Exceptions;
using ZENLELIX.Core.Utilities.Extensions;
using ZENLELIX.Core.Utilities.FileUtilities;
using Microsoft.Extensions.Logging;
using System.Net.Http.Headers;

namespace ZENLELIX.Core.Utilities.FileDownloading;

internal class FileDownloader : IFileDownloader
{
    private readonly ILogger<FileDownloader> _logger;
    private readonly IFileInfoService _fileInfoService;

    public FileDownloader(ILogger<FileDownloader> _logger, IFileInfoService _fileInfoService)
    {
        this._logger = _logger;
        this._fileInfoService = _fileInfoService;
    }

    public async Task<string> DownloadFileAsync(
        HttpClient client,
        string uri,
        string targetLocation,
        IProgress<int> progress,
        long knownContentLength = 0,
        bool skipIfFileExists = false,
        CancellationToken ct = default)
    {
        using HttpResponseMessage? response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, ct);
        if (!response.IsSuccessStatusCode)
        {
            // Uses the message-only constructor, so the exception's Uri and StatusCode properties
            // stay unset.
            throw new HttpResponseDoesNotIndicateSuccessException($"Response from {uri} does not indicate success: {response.StatusCode}");
        }

        string targetFile = Path.Combine(targetLocation, Path.GetFileName(response.RequestMessage?.RequestUri?.AbsolutePath)!);
        long contentLength;
        if (response.Content.Headers.ContentLength is null or <= 0)
        {
            _logger.LogWarning($"Content-Length header not included in response from {uri}, assuming {knownContentLength} length.");
            contentLength = knownContentLength;
        }
        else
        {
            _logger.LogInformation($"Content-Length header included in response from {uri}: {response.Content.Headers.ContentLength.Value}, known content length was {knownContentLength}");
            contentLength = response.Content.Headers.ContentLength.Value;
        }

        // Skips only when a file of exactly contentLength bytes exists; otherwise FileMode.Create
        // below overwrites it.
        if (skipIfFileExists && _fileInfoService.Exists(targetFile, contentLength))
        {
            _logger.LogInformation($"Skippig download. {targetFile} already exists, content length is {contentLength}.");
            return targetFile;
        }

        using (var fileStream = new FileStream(targetFile, FileMode.Create, FileAccess.Write, FileShare.None))
        using (Stream download = await response.Content.ReadAsStreamAsync(ct))
        {
            await download.CopyToWithProgressReportingAsync(fileStream, 81920, contentLength, progress, ct);
        }

        return targetFile;
    }

    /// <summary>
    /// Pausing and resuming are not supported; both methods throw.
    /// </summary>
    public Task Pause()
    {
        throw new NotSupportedException();
    }

    public Task Resume()
    {
        throw new NotSupportedException();
    }
}
