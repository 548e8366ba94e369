/*
 * Checks the file downloader against a local server. It covers progress reporting with and without
 * a content length, keeping an existing file when asked to skip, and throwing without writing on a
 * failed response. Each call takes its downloader from a fresh container.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Core.Utilities.Exceptions;
using ZENLELIX.Core.Utilities.Extensions.DependencyInjection;
using ZENLELIX.Core.Utilities.FileDownloading;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Utilities;

public class FileDownloaderTests
{
    private sealed class Recorder : IProgress<int>
    {
        public List<int> Values { get; } = new();
        public void Report(int value) => Values.Add(value);
    }

    private static IFileDownloader CreateDownloader() =>
        new ServiceCollection().AddLogging().AddFileDownloader().BuildServiceProvider().GetRequiredService<IFileDownloader>();

    [Fact]
    public async Task Without_content_length_progress_follows_the_known_length()
    {
        using var server = new LocalHttpServer { SendChunked = true };
        // Byte i holds i modulo 256, so a reordered or truncated copy fails the byte comparison.
        server.Files["/files/Setup.exe"] = Enumerable.Range(0, 200_000).Select(i => (byte)i).ToArray();
        var target = Directory.CreateTempSubdirectory("zenlelix-download-").FullName;
        using var client = new HttpClient();
        var withKnownLength = new Recorder();
        var withoutLength = new Recorder();

        // The server sends the body chunked, without a Content-Length, so the known length of
        // 200,000 passed here is what progress is measured against, ending at 100.
        var path = await CreateDownloader().DownloadFileAsync(client, server.BaseUri + "files/Setup.exe", target, withKnownLength, knownContentLength: 200_000);
        await CreateDownloader().DownloadFileAsync(client, server.BaseUri + "files/Setup.exe", target, withoutLength);

        // The file is named after the last segment of the URL, inside the target directory.
        Assert.Equal(Path.Combine(target, "Setup.exe"), path);
        Assert.Equal(server.Files["/files/Setup.exe"], File.ReadAllBytes(path));
        Assert.Equal(100, withKnownLength.Values.Last());
        // With neither a header nor a known length, no progress is reported at all.
        Assert.Empty(withoutLength.Values);
    }

    [Fact]
    public async Task An_existing_file_of_the_same_length_is_kept_when_asked_to_skip()
    {
        using var server = new LocalHttpServer();
        server.Files["/files/Setup.exe"] = new byte[1000];
        var target = Directory.CreateTempSubdirectory("zenlelix-download-").FullName;
        var path = Path.Combine(target, "Setup.exe");
        using var client = new HttpClient();

        File.WriteAllBytes(path, Enumerable.Repeat((byte)7, 1000).ToArray());
        // The existing file has the same 1000-byte length as the served one, so it is kept and
        // still holds sevens.
        await CreateDownloader().DownloadFileAsync(client, server.BaseUri + "files/Setup.exe", target, new Recorder(), skipIfFileExists: true);
        Assert.All(File.ReadAllBytes(path), b => Assert.Equal(7, b));

        File.WriteAllBytes(path, Enumerable.Repeat((byte)7, 10).ToArray());
        // A 10-byte file differs in length, so it is replaced by the downloaded 1000 zero bytes.
        await CreateDownloader().DownloadFileAsync(client, server.BaseUri + "files/Setup.exe", target, new Recorder(), skipIfFileExists: true);
        Assert.Equal(new byte[1000], File.ReadAllBytes(path));
    }

    [Fact]
    public async Task A_failed_response_throws_and_writes_nothing()
    {
        using var server = new LocalHttpServer();
        var target = Directory.CreateTempSubdirectory("zenlelix-download-").FullName;
        using var client = new HttpClient();

        // Missing.exe is not among the server's files, so the response is not a success and
        // nothing may reach the target directory.
        await Assert.ThrowsAsync<HttpResponseDoesNotIndicateSuccessException>(() =>
            CreateDownloader().DownloadFileAsync(client, server.BaseUri + "files/Missing.exe", target, new Recorder()));
        Assert.Empty(Directory.GetFiles(target));
    }
}
