/*
 * Checks a JSON upgrade feed for a newer package, downloads it and hands it to Windows deployment.
 * IsAutoUpgradeAvailableAsync picks the highest version from the release entry, the opt-in
 * prerelease entry and the opt-in development entries. DownloadUpgradeAsync takes a download link,
 * such as the one in AutoUpgradeInfo. ScheduleUpgradeAsync takes a local MSIX path. Each public
 * method runs its body through the result provider's Try or TryAsync with an error code and
 * message, and progress goes out through the shared publisher keyed by the installation step id.
 */
using System.Net.Http.Json;
using ZENLELIX.Assistant.AutoUpgrade.Entities;
using ZENLELIX.Assistant.AutoUpgrade.Exceptions;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.Native;
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Utilities.FileDownloading;
using ZENLELIX.Core.Utilities.Progress;
using FluentResults;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ZENLELIX.Assistant.AutoUpgrade;

internal class AutoUpgradeService : IAutoUpgradeService
{
    #region Fields

    /// <summary>
    /// Typed client whose base address and timeout are set in AddAssistantAutoUpgrade; the feed
    /// request goes to that base address itself.
    /// </summary>
    private HttpClient m_HttpClient;
    private IFileDownloader m_FileDownloader;
    private IPublisher<Progress> m_ProgressNotifier;
    private ILogger<AutoUpgradeService> m_Logger;
    private IOptions<AutoUpgradeSettings> m_AutoUpgradeSettings;
    private IApplicationRestartScheduler m_ApplicationRestartScheduler;
    private IResultProvider m_ResultProvider;
    private IPackageManger m_PackageManger;

    #endregion

    #region Constructor

    public AutoUpgradeService(HttpClient _httpClient,
        IFileDownloader _fileDownloader,
        IPublisher<Progress> _progressNotifier,
        ILogger<AutoUpgradeService> _logger,
        IOptions<AutoUpgradeSettings> _autoUpgradeSettings,
        IApplicationRestartScheduler _applicationRestartScheduler,
        IResultProvider _resultProvider,
        IPackageManger _packageManger)
    {
        m_HttpClient = _httpClient;
        m_FileDownloader = _fileDownloader;
        m_ProgressNotifier = _progressNotifier;
        m_Logger = _logger;
        m_AutoUpgradeSettings = _autoUpgradeSettings;
        m_ApplicationRestartScheduler = _applicationRestartScheduler;
        m_ResultProvider = _resultProvider;
        m_PackageManger = _packageManger;
    }

    #endregion

    #region Public

    public async Task<Result<AutoUpgradeInfo>> IsAutoUpgradeAvailableAsync(string? installationStepId = null,
        CancellationToken ct = default)
    {
        return await m_ResultProvider.TryAsync(async () =>
        {
            if (installationStepId != null)
            {
                // Progress is published only when a step id is given, so a check can run without
                // reporting a step.
                await m_ProgressNotifier.PublishAsync(new Progress(installationStepId, "Checking for upgrades"));
            }

            // The empty relative URI requests the base address itself. A non-success status or
            // invalid JSON throws, so only a literal null body reaches the check below.
            AutoUpgradeConfigApiModel? autoUpgradeConfigApiModel =
                await m_HttpClient.GetFromJsonAsync<AutoUpgradeConfigApiModel>(string.Empty, ct);
            if (autoUpgradeConfigApiModel == null)
            {
                throw new AutoUpgradeConfigRequestException(m_HttpClient.BaseAddress!);
            }

            Version currentVersion = m_PackageManger.GetCurrentPackageVersion();
            Version availableVersion = new Version();
            string downloadUri = string.Empty;
            PackageType packageType = PackageType.None;


            if (autoUpgradeConfigApiModel.LatestRelease != null)
            {
                // This is assigned before the comparison, so a release that is not newer still
                // becomes LatestVersion while packageType stays None and downloadUri stays empty.
                // Missing components count as -1, so "1.2" is lower than an installed 1.2.0.0. An
                // empty or malformed string makes the Version constructor throw.
                availableVersion = new Version(autoUpgradeConfigApiModel.LatestRelease.Version);
                if (availableVersion > currentVersion)
                {
                    downloadUri = autoUpgradeConfigApiModel.LatestRelease.DownloadLink;
                    packageType = PackageType.Release;
                    m_Logger.LogInformation(
                        $"Set package version for auto upgrade {availableVersion}. Type: {packageType}");
                }
            }

            // A prerelease replaces the choice only when it is strictly higher; on equal versions
            // the release entry is kept.
            if (m_AutoUpgradeSettings.Value.InstallPrerelease && autoUpgradeConfigApiModel.LatestPreRelease != null)
            {
                Version prereleaseVersion = new Version(autoUpgradeConfigApiModel.LatestPreRelease.Version);
                if (prereleaseVersion > availableVersion)
                {
                    availableVersion = prereleaseVersion;
                    downloadUri = autoUpgradeConfigApiModel.LatestPreRelease.DownloadLink;
                    packageType = PackageType.Prerelease;
                    m_Logger.LogInformation(
                        $"Set package version for auto upgrade {availableVersion}. Type: {packageType}");
                }
            }

            if (m_AutoUpgradeSettings.Value.InstallDevelop && autoUpgradeConfigApiModel.DevelopmentReleases.Count > 0)
            {
                // The Count check guarantees that MaxBy has an element, so the null-forgiving
                // operator holds here.
                var developmentRelease = autoUpgradeConfigApiModel.DevelopmentReleases
                    .Select(prerelease => new
                    {
                        Version = new Version(prerelease.Version),
                        DownloadUri = prerelease.DownloadLink
                    })
                    .MaxBy(prerelease => prerelease.Version)!;

                if (developmentRelease.Version > availableVersion)
                {
                    availableVersion = developmentRelease.Version;
                    downloadUri = developmentRelease.DownloadUri;
                    packageType = PackageType.DevelopmentRelease;
                    m_Logger.LogInformation(
                        $"Set package version for auto upgrade {availableVersion}. Type: {packageType}");
                }
            }

            return new AutoUpgradeInfo(packageType, availableVersion, currentVersion,
                downloadUri);
        }, "FailedToCheckUpgradeAvailability", "Could not check upgrade availability");
    }

    public async Task<Result<string>> DownloadUpgradeAsync(string installationStepId, string uri,
        CancellationToken ct = default)
    {
        return await m_ResultProvider.TryAsync(async () =>
        {
            // Each percentage reported by the downloader becomes a progress message naming the
            // file from the last segment of the URI.
            Action<int> progressAction = async progress =>
            {
                await m_ProgressNotifier.PublishAsync(new Progress(installationStepId,
                    $"Downloading upgrade {Path.GetFileName(uri)}",
                    progress));
            };

            ChangeOnlyProgress<int> changeOnlyProgress = new ChangeOnlyProgress<int>(progressAction);

            // The folder is deleted recursively and recreated, so only the new download remains
            // and anything else stored there is lost.
            if (Directory.Exists(m_AutoUpgradeSettings.Value.FullAutoUpgradeLocation))
            {
                Directory.Delete(m_AutoUpgradeSettings.Value.FullAutoUpgradeLocation, true);
            }

            Directory.CreateDirectory(m_AutoUpgradeSettings.Value.FullAutoUpgradeLocation);
            string fileName = Path.Combine(m_AutoUpgradeSettings.Value.FullAutoUpgradeLocation, Path.GetFileName(uri));

            // The downloader receives the folder, not a full file path, together with the
            // change-only progress wrapper and the cancellation token.
            return await m_FileDownloader.DownloadFileAsync(m_HttpClient, uri,
                m_AutoUpgradeSettings.Value.FullAutoUpgradeLocation, changeOnlyProgress, 0, false, ct);
        }, "FailedToDownloadUpgrade", "Could not download upgrade", new { uri });
    }

    public async Task<Result> ScheduleUpgradeAsync(string installationStepId, string msixFilePath,
        CancellationToken ct = default)
    {
        return await m_ResultProvider.TryAsync(async () =>
        {
            await m_ProgressNotifier.PublishAsync(new Progress(installationStepId, "Applying upgrade"));
            // The restart is registered before the update because ForceApplicationShutdown lets
            // the deployment close the running app, after which no further line here can be relied
            // on to run.
            m_ApplicationRestartScheduler.ScheduleRestart();
            // new Uri needs an absolute path and throws UriFormatException on a relative one; the
            // empty collection installs no dependency packages alongside.
            await m_PackageManger.UpdatePackageAsync(new Uri(msixFilePath), [],
                Windows.Management.Deployment.DeploymentOptions.ForceApplicationShutdown);
        }, "FailedToScheduleUpgrade", "Could not schedule upgrade", new { msixFilePath });
    }

    public Result<Version> GetCurrentPackageVersion()
    {
        return m_ResultProvider.Try<Version>(() =>
        {
            return m_PackageManger.GetCurrentPackageVersion();
        }, "FailedToReadCurrentPackageVersion", "Could not read current package version");
    }

    #endregion
}
