/*
 * Runs the built hosts configurator with a temporary directory and checks that it appends an
 * address and host name line to the hosts file found there. It also checks that one missing or
 * empty argument makes the program exit with code 1 without creating anything.
 */
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.HostsConfigurator;

public class HostsConfiguratorTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    [Fact]
    public async Task Appends_the_address_and_host_name_to_the_hosts_file()
    {
        var directory = Directory.CreateTempSubdirectory("zenlelix-hosts-").FullName;
        // The program names the hosts file from the system directory, which Linux leaves empty, so
        // the path is relative to the working directory here.
        var hostsPath = Path.Combine(directory, Path.Combine(Environment.SystemDirectory, "drivers\\etc\\hosts"));
        Directory.CreateDirectory(Path.GetDirectoryName(hostsPath)!);
        File.WriteAllText(hostsPath, "127.0.0.1 localhost" + Environment.NewLine);

        using var run = new ProgramRun("ZENLELIX.HostsConfigurator", directory, "127.0.0.2", "assistant.local");

        Assert.True(await run.ExitsWithinAsync(Timeout));
        Assert.Equal(0, run.Process.ExitCode);
        // The new entry follows the existing content unchanged, with two leading spaces and its
        // own line ending.
        Assert.Equal("127.0.0.1 localhost" + Environment.NewLine + "  127.0.0.2 assistant.local" + Environment.NewLine, File.ReadAllText(hostsPath));
    }

    [Theory]
    [InlineData("127.0.0.2")]
    [InlineData("127.0.0.2", "")]
    [InlineData("", "assistant.local")]
    public async Task Missing_or_empty_arguments_exit_1(params string[] args)
    {
        var directory = Directory.CreateTempSubdirectory("zenlelix-hosts-").FullName;

        using var run = new ProgramRun("ZENLELIX.HostsConfigurator", directory, args);

        Assert.True(await run.ExitsWithinAsync(Timeout));
        Assert.Equal(1, run.Process.ExitCode);
        // An empty directory shows the program quit before creating or writing any hosts file.
        Assert.Empty(Directory.GetFileSystemEntries(directory));
    }
}
