/*
 * Resolves installer prerequisites from a remote JSON catalog and downloads them.
 * GetDependencyInfoAsync fetches the whole catalog through the injected HttpClient, picks the
 * entry whose id matches as a GUID, runs its conditions through the validator and returns a
 * ProductDependencyInfo. DownloadDependencyAsync takes that info and hands its DownloadUri to the
 * file downloader using the same HttpClient. The two calls share nothing but the client, and the
 * second needs the info produced by the first.
 */
using ZENLELIX.Core.Utilities.FileDownloading;
using ZENLELIX.Installer.Services.Dependencies.Entities;
using ZENLELIX.Installer.Services.Exceptions;
using Microsoft.Extensions.Logging;
using System.Net.Http.Json;

namespace ZENLELIX.Installer.Services.Dependencies;

internal class InstallationDependenciesService : IInstallationDependenciesService
{
    #region Private Fields

    private readonly IFileDownloader _fileDownloader;

    private readonly IConditionsValidator _conditionsValidator;

    private readonly HttpClient _httpClient;

    private readonly ILogger<InstallationDependenciesService> _logger;

    #endregion

    #region Constructors

    public InstallationDependenciesService(IFileDownloader _fileDownloader, IConditionsValidator _conditionsValidator, HttpClient _httpClient, ILogger<InstallationDependenciesService> _logger)
    {
        this._fileDownloader = _fileDownloader;
        this._conditionsValidator = _conditionsValidator;
        this._httpClient = _httpClient;
        this._logger = _logger;
    }

    #endregion

    #region Public Methods

    public async Task<ProductDependencyInfo> GetDependencyInfoAsync(string dependencyId, CancellationToken ct = default)
    {
        // An empty request URI resolves to the client's BaseAddress, so the catalog location comes
        // entirely from how the HttpClient was configured.
        var productDependencies = await _httpClient.GetFromJsonAsync<List<ProductDependency>>(string.Empty, ct);
        // Ids are compared as parsed GUIDs, so case and brace formatting do not matter. A null
        // catalog or no match throws DependencyNotFoundException, and an id that fails Guid.Parse
        // throws FormatException.
        var productDependency = productDependencies?.FirstOrDefault(d => Guid.Parse(d.Id) == Guid.Parse(dependencyId)) ?? throw new DependencyNotFoundException(dependencyId);
        _logger.LogInformation("Got product dependency information. Name: " + productDependency.Name + ", Id " + productDependency.Id);
        var shouldInstall = _conditionsValidator.ShouldInstall(productDependency.Conditions);
        
        return new ProductDependencyInfo(productDependency.Id, productDependency.Name, shouldInstall, productDependency.Url, productDependency.Args);
    }

    public async Task<string> DownloadDependencyAsync(ProductDependencyInfo dependencyInfo, string targetLocation, IProgress<int> progress, CancellationToken ct)
    {
        // The shared HttpClient is passed in so the download goes through the same configured
        // client as the catalog request.
        return await _fileDownloader.DownloadFileAsync(_httpClient, dependencyInfo.DownloadUri, targetLocation, progress, 0, true, ct);
    }

    #endregion
}
