/*
 * Runs the built Installer from Assistant hosts and follows what it reports over the named pipe,
 * sorted by installation process id. One test drives install, uninstall and update to their end.
 * Another shows that a publish needing a live connection fails without starting an Installer. The
 * third lets an Installer outlive its host and reconnect to the next one. Every test that starts
 * Installers waits until they have left the pipe.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Installer.Communication.Interfaces;
using ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Tests.Support;
using ProductInstallerService = ZENLELIX.Assistant.Services.ProductInstallation.IProductInstallerService;

namespace ZENLELIX.Tests.Assistant;

/// <summary>
/// The Assistant starts the built Installer by its relative name and follows it over the pipe.
/// </summary>
[Collection(InstallerPipeCollection.Name)]
public class ProductInstallationTests
{
    /// <summary>
    /// Bounds every wait on Installer processes, which download from the local server.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(90);

    public ProductInstallationTests()
    {
        // The Assistant starts "Installer.exe" from its working directory; on Linux the built
        // program has no extension.
        var link = Path.Combine(Directory.GetCurrentDirectory(), "Installer.exe");
        // The link is made once, and later constructions find it and leave it as it is.
        if (!File.Exists(link))
        {
            File.CreateSymbolicLink(link, Path.Combine(AppContext.BaseDirectory, "Installer"));
        }
    }

    /// <summary>
    /// Keeps only the four message types whose process id matches, in their original order, and
    /// drops anything else.
    /// </summary>
    private static List<object> Of(List<object> messages, string processId) => messages.Where(m => m switch
    {
        ProcessStarted s => s.InstallationProcessId == processId,
        Progress p => p.InstallationProcessId == processId,
        ProcessFailed f => f.InstallationProcessId == processId,
        ProcessCompleted c => c.InstallationProcessId == processId,
        _ => false,
    }).ToList();

    private static MessengerLog ListenToInstallers() =>
        new MessengerLog().Listen<ProcessStarted>().Listen<Progress>().Listen<ProcessFailed>().Listen<ProcessCompleted>();

    [Fact]
    public async Task Install_uninstall_and_update_reach_the_messenger_tagged_with_their_process_id()
    {
        using var http = new LocalHttpServer();
        var file = $"/files/Setup-{Guid.NewGuid():N}.exe";
        http.Files[file] = new byte[250_000];
        // The shared Installer pipe name lets the started Installers reach this host, and the
        // collection keeps tests on this pipe from overlapping.
        await using var services = AssistantHost.Build(RecordingIpcServer.InstallerPipeName);
        using var messenger = ListenToInstallers();
        var installer = services.GetRequiredService<ProductInstallerService>();
        // Unique ids keep these three processes apart from each other and from those of other
        // tests.
        var (install, uninstall, update) = ("install-" + Guid.NewGuid(), "uninstall-" + Guid.NewGuid(), "update-" + Guid.NewGuid());

        // Only the install names a file the server has; uninstall and update point at paths it
        // does not serve. TrimEnd avoids a double slash, because the file path starts with one.
        Assert.True((await installer.InstallAsync(install, "p", "Product", "5", http.BaseUri.TrimEnd('/') + file, 250_000)).IsSuccess);
        Assert.True((await installer.UninstallAsync(uninstall, "p", "Product", "5", http.BaseUri + "files/Old.exe", 0)).IsSuccess);
        Assert.True((await installer.UpdateAsync(update, "p", "Product", "5", http.BaseUri + "files/Missing.exe", 0)).IsSuccess);

        // Waiting ends when the last message of every process is ProcessFailed; even the install,
        // whose download reaches 100, ends failed.
        var messages = await messenger.WaitForAsync(m => new[] { install, uninstall, update }.All(id => Of(m, id).LastOrDefault() is ProcessFailed), Timeout);
        foreach (var id in new[] { install, uninstall, update })
        {
            var ofProcess = Of(messages, id);
            Assert.IsType<ProcessStarted>(ofProcess.First());
            Assert.IsType<ProcessFailed>(ofProcess.Last());
        }
        Assert.Contains(Of(messages, install), m => m is Progress { HasInstallationProgress: true, InstallationProgress: 100 });
        await LeftThePipeAsync(services, install, uninstall, update);
    }

    /// <summary>
    /// The host outlives the Installers it started until each has left the pipe on its way out, so
    /// none reconnects to the next test's server.
    /// </summary>
    private static async Task LeftThePipeAsync(IServiceProvider services, params string[] ids)
    {
        var server = services.GetRequiredService<IIpcServer>();
        await Poll.UntilAsync(() => !ids.Any(server.IsClientConnected), Timeout);
        Assert.DoesNotContain(ids, server.IsClientConnected);
    }

    private sealed class CountingStarter : IZenlelixInstallerStarter
    {
        /// <summary>
        /// Only counts calls and never starts a process.
        /// </summary>
        public int Starts;
        public Task StartAsync(string connectionId)
        {
            Starts++;
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task Publishing_to_an_absent_installer_with_an_active_connection_required_fails_without_starting_one()
    {
        var starter = new CountingStarter();
        await using var services = AssistantHost.Build("zenlelix-test-" + Guid.NewGuid().ToString("N"),
            replace: s => s.AddSingleton<IZenlelixInstallerStarter>(starter));

        // "absent" names a connection that never existed, so requiring an active connection must
        // fail the publish rather than launch an Installer for it.
        var result = await services.GetRequiredService<IZenlelixInstallerPublisher<GetStatusNotification>>()
            .PublishAsync(new GetStatusNotification(), "absent", requireActiveConnection: true);

        Assert.True(result.IsFailed);
        Assert.Equal(0, starter.Starts);
    }

    [Fact]
    public async Task An_installer_outlives_its_Assistant_and_answers_the_status_request_of_the_next()
    {
        // The download must still be running once the first host is gone, and both the six-second
        // pause and the later status request depend on that.
        using var http = new LocalHttpServer { SliceDelay = TimeSpan.FromMilliseconds(250) };
        var file = $"/files/Setup-{Guid.NewGuid():N}.exe";
        http.Files[file] = new byte[800_000];
        // The log is created outside both hosts, so it collects what the first host and the next
        // relay alike.
        using var messenger = ListenToInstallers();
        var id = "outliving-" + Guid.NewGuid();
        await using (var first = AssistantHost.Build(RecordingIpcServer.InstallerPipeName))
        {
            await first.GetRequiredService<ProductInstallerService>().InstallAsync(id, "p", "Product", "5", http.BaseUri.TrimEnd('/') + file, 800_000);
            // Leaving this block disposes the first host once the Installer has reported progress,
            // while its download is still under way.
            await messenger.WaitForAsync(m => Of(m, id).OfType<Progress>().Any(p => p.HasInstallationProgress), Timeout);
        }

        // No Assistant listens for a while; the download goes on.
        await Task.Delay(TimeSpan.FromSeconds(6));
        await using var next = AssistantHost.Build(RecordingIpcServer.InstallerPipeName);
        var server = next.GetRequiredService<IIpcServer>();
        await server.StartAsync();
        // The Installer connects back under its process id, and the status request is sent only
        // once it is there.
        await Poll.UntilAsync(() => server.IsClientConnected(id), Timeout);
        await next.GetRequiredService<IActiveClientDiscoveryService>().RequestActiveClientStatuses();

        // It names its product again; the first report came when it started.
        var messages = await messenger.WaitForAsync(m => Of(m, id).OfType<ProcessStarted>().Count() >= 2, Timeout);
        Assert.True(Of(messages, id).OfType<ProcessStarted>().Count() >= 2);
        // The run is then followed to its end, which is a ProcessFailed.
        messages = await messenger.WaitForAsync(m => Of(m, id).LastOrDefault() is ProcessFailed, Timeout);
        Assert.IsType<ProcessFailed>(Of(messages, id).Last());
        await LeftThePipeAsync(next, id);
    }
}
