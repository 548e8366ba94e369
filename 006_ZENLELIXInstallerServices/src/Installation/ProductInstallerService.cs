/*
 * Installs or uninstalls a downloaded product by running a fixed sequence of injected installation
 * steps. Each step is handed the same step id and cancellation token. Both operations derive an
 * unpack folder inside the configured download location from the download URI's file name, so an
 * uninstall finds what an install left there. The Windows Installer work in each path runs as a
 * delegate inside the internal-wait step, which holds a system-wide semaphore while it runs; that
 * delegate first waits for any other MSI session to end. Each sequence is wrapped in the result
 * provider's TryAsync with its own error code and message.
 */
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Utilities.FileUtilities;
using ZENLELIX.Installer.Services.InstallationSteps.DownloadExe;
using ZENLELIX.Installer.Services.InstallationSteps.ExtractExe;
using ZENLELIX.Installer.Services.InstallationSteps.FileManagement;
using ZENLELIX.Installer.Services.InstallationSteps.InstallDependencies;
using ZENLELIX.Installer.Services.InstallationSteps.InstallMsi;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using ZENLELIX.Installer.Services.InstallationSteps.UninstallMsi;
using ZENLELIX.Installer.Services.InstallationSteps.WaitingForOtherInstallations;
using ZENLELIX.Installer.Settings;
using FluentResults;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Installer.Services.Installation;

/// <summary>
/// Represents a service for installing and uninstalling products.
/// </summary>
internal class ProductInstallerService : IProductInstallerService
{
    /// <summary>
    /// The shared client is handed to the download step on every install, and this class makes no
    /// requests with it itself.
    /// </summary>
    private HttpClient _httpClient;
    private ILogger<ProductInstallerService> _logger;
    private IInstallationStep<DownloadExeStepParameters, DownloadExeStepOutput> _downloadExeStep;
    private IInstallationStep<ExtractExeStepParameters> _extractExeStep;
    private IInstallationStep<InstallDependenciesStepParameters> _installDependenciesStep;
    private IInstallationStep<InstallMsiStepParameters> _installMsiStep;
    private IInstallationStep<UninstallMsiStepParameters> _uninstallMsiStep;
    private IInstallationStep<UninstallApplicationStepParameters> _uninstallApplicationStep;
    private IInstallationStep<WaitForOtherInternalInstallationsStepParameters> _waitForOtherInstallationsStep;
    private IInstallationStep<PrepareInstallationDirectoriesStepParameters> _prepareInstallationDirectoriesStep;
    private IInstallationStep<CleanInstallationFilesStepParameters> _cleanInstallationFilesStep;
    private IInstallationStep<WaitForOtherExternalInstallationsStepParameters> _waitForOtherExternalInstallationsStep;
    /// <summary>
    /// Settings are read through Value each time a path is built, and FullDownloadLocation is the
    /// root under which the downloads and the unpack folders live.
    /// </summary>
    private IOptions<ProductInstallerServiceSettings> _productInstallerServiceSettings;
    private IResultProvider _resultProvider;
    private IFileInfoService _fileInfoService;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProductInstallerService"/> class.
    /// </summary>
    /// <param name="_httpClient">The HTTP client used for downloading files.</param>
    /// <param name="_logger">The logger used for logging.</param>
    /// <param name="_downloadExeStep">The installation step for downloading EXE files.</param>
    /// <param name="_extractExeStep">The installation step for extracting EXE files.</param>
    /// <param name="_installDependenciesStep">The installation step for installing dependencies.</param>
    /// <param name="_installMsiStep">The installation step for installing MSI files.</param>
    /// <param name="_uninstallMsiStep">The installation step for uninstalling MSI files.</param>
    /// <param name="_uninstallApplicationStep">The installation step for uninstalling applications.</param>
    /// <param name="_waitForOtherInstallationsStep">The installation step for waiting for other installations to complete.</param>
    /// <param name="_prepareInstallationDirectoriesStep">The installation step for preparing installation directories.</param>
    /// <param name="_cleanInstallationFilesStep">The installation step for cleaning installation files.</param>
    /// <param name="_waitForOtherExternalInstallationsStep">The installation step for waiting for other external installations to complete.</param>
    /// <param name="_productInstallerServiceSettings">The product installer service settings.</param>
    /// <param name="_resultProvider">The result provider used for handling results.</param>
    /// <param name="_fileInfoService">The file info service used for accessing file information.</param>
    public ProductInstallerService(
        HttpClient _httpClient,
        ILogger<ProductInstallerService> _logger,
        IInstallationStep<DownloadExeStepParameters, DownloadExeStepOutput> _downloadExeStep,
        IInstallationStep<ExtractExeStepParameters> _extractExeStep,
        IInstallationStep<InstallDependenciesStepParameters> _installDependenciesStep,
        IInstallationStep<InstallMsiStepParameters> _installMsiStep,
        IInstallationStep<UninstallMsiStepParameters> _uninstallMsiStep,
        IInstallationStep<UninstallApplicationStepParameters> _uninstallApplicationStep,
        IInstallationStep<WaitForOtherInternalInstallationsStepParameters> _waitForOtherInstallationsStep,
        IInstallationStep<PrepareInstallationDirectoriesStepParameters> _prepareInstallationDirectoriesStep,
        IInstallationStep<CleanInstallationFilesStepParameters> _cleanInstallationFilesStep,
        IInstallationStep<WaitForOtherExternalInstallationsStepParameters> _waitForOtherExternalInstallationsStep,

        IOptions<ProductInstallerServiceSettings> _productInstallerServiceSettings,
        IResultProvider _resultProvider,
        IFileInfoService _fileInfoService)
    {
        this._httpClient = _httpClient;
        this._logger = _logger;
        this._downloadExeStep = _downloadExeStep;
        this._extractExeStep = _extractExeStep;
        this._installDependenciesStep = _installDependenciesStep;
        this._installMsiStep = _installMsiStep;
        this._uninstallMsiStep = _uninstallMsiStep;
        this._uninstallApplicationStep = _uninstallApplicationStep;
        this._waitForOtherInstallationsStep = _waitForOtherInstallationsStep;
        this._prepareInstallationDirectoriesStep = _prepareInstallationDirectoriesStep;
        this._cleanInstallationFilesStep = _cleanInstallationFilesStep;
        this._waitForOtherExternalInstallationsStep = _waitForOtherExternalInstallationsStep;

        this._productInstallerServiceSettings = _productInstallerServiceSettings;
        this._resultProvider = _resultProvider;
        this._fileInfoService = _fileInfoService;
    }

    /// <inheritdoc/>
    public async Task<Result> InstallAsync(string installationStepId, string downloadUri, long knownContentLength, CancellationToken ct = default)
    {
        // A step that throws ends the lambda at once, so every later step is skipped. The code and
        // message passed below go to the result provider, which wraps that failure.
        return await _resultProvider.TryAsync(async () =>
        {
            // For a downloadUri ending in Product.exe, GetFileNameWithoutExtension yields Product,
            // so the unpack folder is FullDownloadLocation combined with Product. UninstallAsync
            // derives the same path.
            var productUnpackLocation = Path.Combine(_productInstallerServiceSettings.Value.FullDownloadLocation, Path.GetFileNameWithoutExtension(downloadUri));

            // This step gets both the unpack folder and the download folder, and it runs before
            // the download and extract steps that write into them.
            await _prepareInstallationDirectoriesStep.PerformAsync(
                new PrepareInstallationDirectoriesStepParameters(productUnpackLocation, _productInstallerServiceSettings.Value.FullDownloadLocation),
                installationStepId, ct);

            // The download step's output supplies InstallerFilePath, the only link between
            // downloading and extracting. The known content length and the shared client go along
            // with the URI.
            var downloadExeStepOutput = await _downloadExeStep.PerformAsync(
                new DownloadExeStepParameters(downloadUri, _productInstallerServiceSettings.Value.FullDownloadLocation, knownContentLength, _httpClient),
                installationStepId, ct);

            // Unpacks the downloaded installer into the folder derived above, where the dependency
            // and MSI steps look for their files.
            await _extractExeStep.PerformAsync(
                new ExtractExeStepParameters(downloadExeStepOutput.InstallerFilePath, productUnpackLocation),
                installationStepId, ct);

            // Preparation, download and extraction run outside the lock, so several installs may
            // fetch at the same time. Only the delegate below runs while this step holds the
            // system-wide semaphore, one process at a time.
            await _waitForOtherInstallationsStep.PerformAsync(new WaitForOtherInternalInstallationsStepParameters(async () =>
                {
                    // Even with the semaphore held, an MSI session started by some other program
                    // can still be running, so this step polls for it before any install begins.
                    await _waitForOtherExternalInstallationsStep.PerformAsync(new WaitForOtherExternalInstallationsStepParameters(), installationStepId, ct);

                    // Dependencies go in before the product's own MSI, and both are read from the
                    // same unpack folder.
                    await _installDependenciesStep.PerformAsync(
                        new InstallDependenciesStepParameters(productUnpackLocation),
                        installationStepId, ct);

                    // The property string is fixed for every product; how it reaches msiexec is up
                    // to the MSI step.
                    await _installMsiStep.PerformAsync(
                        new InstallMsiStepParameters(productUnpackLocation, "SHOWACTIVATE=0 NGEN=1 LicenseMode=Login"),
                        installationStepId, ct);

                }), installationStepId, ct);

        },
        "FailedToInstallProduct", "Could not install product");
    }

    /// <inheritdoc/>
    public async Task<Result> UninstallAsync(string installationStepId, string downloadUri, string productName, string productMajorVersion, long knownContentLength, CancellationToken ct = default)
    {
        // Uses the same TryAsync wrapping as InstallAsync, with its own error code. An exception
        // from any step skips the cleanup below.
        return await _resultProvider.TryAsync(async () =>
        {
            var downloadLocation = _productInstallerServiceSettings.Value.FullDownloadLocation;
            // For the Product.exe example this is the downloaded file itself in the download
            // folder, and the next line gives the Product folder, matching InstallAsync.
            var downloadFile = Path.Combine(downloadLocation, Path.GetFileName(downloadUri));
            var productUnpackLocation = Path.Combine(downloadLocation, Path.GetFileNameWithoutExtension(downloadUri));

            // The choice of uninstall route and the uninstall itself run under the system-wide
            // semaphore, after any outside MSI session has ended.
            await _waitForOtherInstallationsStep.PerformAsync(new WaitForOtherInternalInstallationsStepParameters(async () =>
            {
                await _waitForOtherExternalInstallationsStep.PerformAsync(new WaitForOtherExternalInstallationsStepParameters(), installationStepId, ct);

                // When the file info service reports a matching .msi in the unpack folder, the
                // product is uninstalled from that file. Otherwise it is located by name and major
                // version, which needs no local files.
                if (_fileInfoService.UniqueExistsInDirectory(productUnpackLocation, "*.msi", out var fileName))
                {
                    _logger.LogInformation($"Installer file found {fileName}. Uninstalling application using msi.");

                    await _uninstallMsiStep.PerformAsync(
                        new UninstallMsiStepParameters(productUnpackLocation),
                        installationStepId, ct);
                }
                else
                {
                    // Warning level marks the fallback route, taken when the unpack folder gives
                    // no usable installer.
                    _logger.LogWarning($"Installer file not found {fileName}. Uninstalling application via msiexec.");

                    await _uninstallApplicationStep.PerformAsync(
                        new UninstallApplicationStepParameters(productName, productMajorVersion),
                        installationStepId, ct);
                }
            }), installationStepId, ct);

            // Cleanup runs only after the delegate has finished and the semaphore step has
            // returned, so deleting files does not hold up other installers waiting for the slot.
            await _cleanInstallationFilesStep.PerformAsync(
                            new CleanInstallationFilesStepParameters(productUnpackLocation, downloadFile),
                            installationStepId, ct);

        },
        "FailedToUninstallProduct", "Could not uninstall install product");
    }
}
