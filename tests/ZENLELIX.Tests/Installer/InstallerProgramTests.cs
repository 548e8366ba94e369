/*
 * Runs the built Installer as a separate process against a RecordingIpcServer on the installer
 * pipe and checks the notifications it sends back. Each test starts the server and launches the
 * program with a connection id, user name and e-mail. It then waits for that id to connect,
 * publishes a start request and waits for the process to exit before reading the recorded
 * messages. The collection attribute keeps these tests from running at the same time, since they
 * all share one pipe name.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Core.InterProcessCommunication.Entities;
using ZENLELIX.Core.InterProcessCommunication.Extensions;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Installer;

/// <summary>
/// Starts the built Installer against an IPC server standing where the Assistant would.
/// </summary>
[Collection(InstallerPipeCollection.Name)]
public class InstallerProgramTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

    /// <summary>
    /// Only these four notification types are recorded; anything else the Installer sends has no
    /// subscriber on this server.
    /// </summary>
    private static RecordingIpcServer CreateServer() => new(RecordingIpcServer.InstallerPipeName, services =>
    {
        services.AddIpcSubscriber<RecordingSubscriber<ProcessStartedNotification>, ProcessStartedNotification>();
        services.AddIpcSubscriber<RecordingSubscriber<ProcessCompletedNotification>, ProcessCompletedNotification>();
        services.AddIpcSubscriber<RecordingSubscriber<ProcessFailedNotification>, ProcessFailedNotification>();
        services.AddIpcSubscriber<RecordingSubscriber<ProgressNotification>, ProgressNotification>();
    });

    private static async Task<ProgramRun> StartConnectedInstallerAsync(RecordingIpcServer server, string connectionId)
    {
        // The server listens before the program starts, so the pipe exists when the Installer
        // tries to connect.
        await server.Server.StartAsync();
        var run = new ProgramRun("Installer", null, connectionId, "Test User", "test@example.com");
        using var cts = new CancellationTokenSource(Timeout);
        // The token limits the wait for this connection id to the timeout.
        await server.Server.EnsureClientConnectedAsync(connectionId, cts.Token);
        return run;
    }

    [Fact]
    public async Task Fewer_than_three_arguments_print_the_usage_and_exit_1()
    {
        using var run = new ProgramRun("Installer", null, "only-one", "two");

        Assert.True(await run.ExitsWithinAsync(Timeout));
        Assert.Equal(1, run.Process.ExitCode);
        Assert.Contains("Arguments [connectionId] [userName] [userEmail] needs to be specified.", run.Output);
    }

    [Fact]
    public async Task Installer_connects_and_announces_its_connection_id()
    {
        await using var server = CreateServer();
        var connectionId = Guid.NewGuid().ToString();

        using var run = await StartConnectedInstallerAsync(server, connectionId);

        Assert.Equal([connectionId], server.Server.ConnectedClients);
    }

    [Fact]
    public async Task Installation_reports_start_download_progress_and_failure_then_exits()
    {
        using var http = new LocalHttpServer();
        var fileName = $"/files/Setup-{Guid.NewGuid():N}.exe";
        // The file holds 300,000 zero bytes under a new name each run, and the same length is
        // passed as the known content length below.
        http.Files[fileName] = new byte[300_000];
        await using var server = CreateServer();
        var connectionId = Guid.NewGuid().ToString();
        using var run = await StartConnectedInstallerAsync(server, connectionId);

        // Trimming the trailing slash keeps the URL from having a double slash before /files.
        await server.PublishAsync(new StartInstallationNotification(http.BaseUri.TrimEnd('/') + fileName, "product-1", "Product", "5", 300_000), connectionId);

        // The process output is the failure message, so a hang shows what the program printed.
        Assert.True(await run.ExitsWithinAsync(Timeout), run.Output);
        var messages = server.Log.Messages;
        var started = Assert.IsType<ProcessStartedNotification>(messages.First());
        Assert.Equal(("product-1", "Product", "5"), (started.ProductId, started.ProductName, started.MajorVersion));
        var firstDownloadProgress = messages.FindIndex(m => m is ProgressNotification { HasInstallationProgress: true } p && p.InstallationStep.StartsWith("Downloading file"));
        var failed = messages.FindIndex(m => m is ProcessFailedNotification { ProductId: "product-1" });
        // The first download progress must come after the start notification at index 0 and before
        // the failure.
        Assert.InRange(firstDownloadProgress, 1, failed - 1);
        Assert.Contains(messages, m => m is ProgressNotification { InstallationProgress: 100 });
        Assert.DoesNotContain(messages, m => m is ProcessCompletedNotification);
        // Every recorded message must arrive under the id this Installer connected with.
        Assert.All(server.Log.Snapshot(), e => Assert.Equal(connectionId, e.ConnectionId));
    }

    [Fact]
    public async Task An_idle_status_request_gets_no_answer_and_uninstallation_reports_start_and_failure_then_exits()
    {
        await using var server = CreateServer();
        var connectionId = Guid.NewGuid().ToString();
        using var run = await StartConnectedInstallerAsync(server, connectionId);

        // The status request is sent while nothing is running, ahead of the uninstallation
        // request.
        await server.PublishAsync(new GetStatusNotification(), connectionId);
        await server.PublishAsync(new StartUninstallationNotification("http://localhost/files/Setup.exe", "product-2", "Product", "6", 0), connectionId);

        Assert.True(await run.ExitsWithinAsync(Timeout), run.Output);
        var messages = server.Log.Messages;
        // The first message back answers the start request, not the status request before it.
        Assert.Equal("product-2", Assert.IsType<ProcessStartedNotification>(messages.First()).ProductId);
        Assert.IsType<ProcessFailedNotification>(messages.Last());
        Assert.DoesNotContain(messages, m => m is ProcessCompletedNotification);
    }

    [Fact]
    public async Task Update_writes_the_common_level_and_licence_files()
    {
        using var http = new LocalHttpServer();
        var directory = Directory.CreateTempSubdirectory("zenlelix-update-").FullName;
        // Neither directory exists yet, so the Installer has to create them to write the files.
        var levelPath = Path.Combine(directory, "Level", "level.txt");
        var licensePath = Path.Combine(directory, "License", "license.txt");
        await using var server = CreateServer();
        var connectionId = Guid.NewGuid().ToString();
        using var run = await StartConnectedInstallerAsync(server, connectionId);

        // The setup file is not on the local server, so the download fails, yet the level and
        // licence files must still hold the values given here.
        await server.PublishAsync(new StartUpdateNotification(http.BaseUri + "missing/Setup.exe", "product-3", "Product", "7", 0,
            commonLicenseType: "Floating", commonLevel: "Expert", commonLicenseTypeFilePath: licensePath, commonLevelFilePath: levelPath), connectionId);

        Assert.True(await run.ExitsWithinAsync(Timeout), run.Output);
        Assert.Equal("Expert", File.ReadAllText(levelPath));
        Assert.Equal("Floating", File.ReadAllText(licensePath));
        Assert.IsType<ProcessFailedNotification>(server.Log.Messages.Last());
    }
}
