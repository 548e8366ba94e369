/*
 * Checks the upgrade service with a fixed installed version and a local server. One test covers
 * which feed entry is offered for each combination of channel settings. The other covers that a
 * download replaces whatever sat in the upgrade folder and reports full progress.
 */
using Microsoft.Extensions.DependencyInjection;
using Windows.Management.Deployment;
using ZENLELIX.Assistant.AutoUpgrade;
using ZENLELIX.Assistant.AutoUpgrade.Entities;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Assistant;

public class AutoUpgradeTests
{
    /// <summary>
    /// The installed package's version, which only an MSIX package on Windows knows.
    /// </summary>
    private sealed class InstalledPackage : IPackageManger
    {
        public Version GetCurrentPackageVersion() => new(1, 0, 0, 0);
        /// <summary>
        /// Nothing here installs, so this throws if it is ever reached.
        /// </summary>
        public Task UpdatePackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions deploymentOptions) => throw new NotSupportedException();
    }

    private static ServiceProvider Build(LocalHttpServer http, Dictionary<string, string?> settings) =>
        AssistantHost.Build("zenlelix-test-" + Guid.NewGuid().ToString("N"), http.BaseUri, s => s.AddSingleton<IPackageManger, InstalledPackage>(), settings);

    [Theory]
    [InlineData(false, false, "1.2.0.0", PackageType.Release)]
    [InlineData(true, false, "1.3.0.0", PackageType.Prerelease)]
    [InlineData(true, true, "1.5.0.0", PackageType.DevelopmentRelease)]
    public async Task The_newest_version_of_the_allowed_channels_is_offered(bool prerelease, bool develop, string version, PackageType type)
    {
        using var http = new LocalHttpServer
        {
            Answer = _ => (200, """
            {
              "Release": { "Version": "1.2.0.0", "DownloadLink": "http://localhost/release.msix" },
              "PreRelease": { "Version": "1.3.0.0", "DownloadLink": "http://localhost/prerelease.msix" },
              "Development": [ { "Version": "1.5.0.0", "DownloadLink": "http://localhost/develop-5.msix" }, { "Version": "1.4.0.0", "DownloadLink": "http://localhost/develop-4.msix" } ]
            }
            """),
        };
        // bool.ToString() gives "True" or "False", which configuration binding reads back as
        // booleans.
        using var services = Build(http, new() { ["AutoUpgradeSettings:InstallPrerelease"] = prerelease.ToString(), ["AutoUpgradeSettings:InstallDevelop"] = develop.ToString() });

        var info = (await services.GetRequiredService<IAutoUpgradeService>().IsAutoUpgradeAvailableAsync()).Value;

        Assert.Equal((Version.Parse(version), type, true), (info.LatestVersion, info.PackageType, info.ShouldDownload));
        Assert.EndsWith(".msix", info.InstallerDownloadUri);
    }

    [Fact]
    public async Task The_upgrade_package_is_downloaded_alone_into_the_upgrade_folder()
    {
        using var http = new LocalHttpServer();
        // 100,000 zero bytes are served at this path. BaseUri ends with a slash, as the URL
        // concatenation below relies on.
        http.Files["/packages/Assistant.msix"] = new byte[100_000];
        var relative = "AutoUpgrade-test-" + Guid.NewGuid().ToString("N");
        using var services = Build(http, new() { ["AutoUpgradeSettings:AutoUpgradeRelativeLocation"] = relative });
        var folder = Path.Combine(Paths.BasePath, relative);
        Directory.CreateDirectory(folder);
        // This leftover package must be gone afterwards. The download leaves only its own file,
        // named after the URL's last segment.
        File.WriteAllText(Path.Combine(folder, "Old.msix"), "old");
        using var messenger = new MessengerLog().Listen<Progress>();

        var path = await services.GetRequiredService<IAutoUpgradeService>().DownloadUpgradeAsync("upgrade", http.BaseUri + "packages/Assistant.msix");

        try
        {
            Assert.Equal([Path.Combine(folder, "Assistant.msix")], Directory.GetFiles(folder));
            Assert.Equal(Path.Combine(folder, "Assistant.msix"), path.Value);
            // Progress is waited for rather than checked at once, so a report of 100 delivered
            // after DownloadUpgradeAsync returned still counts.
            await messenger.WaitForAsync(m => m.OfType<Progress>().Any(p => p.InstallationProgress == 100), TimeSpan.FromSeconds(10));
            Assert.Contains(messenger.Messages, m => m is Progress { InstallationProcessId: "upgrade", HasInstallationProgress: true, InstallationProgress: 100 });
        }
        finally
        {
            // The folder lies under the real base path, so it is removed even when an assertion
            // fails.
            Directory.Delete(folder, true);
        }
    }
}
