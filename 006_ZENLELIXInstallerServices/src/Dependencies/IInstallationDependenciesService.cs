/*
 * Contract for resolving a catalog dependency by its id, then downloading it.
 */
using ZENLELIX.Installer.Services.Dependencies.Entities;

namespace ZENLELIX.Installer.Services.Dependencies;

public interface IInstallationDependenciesService
{
    Task<ProductDependencyInfo> GetDependencyInfoAsync(string dependencyId, CancellationToken ct = default);

    /// <summary>
    /// The download uses DownloadUri from an info object obtained earlier from
    /// GetDependencyInfoAsync.
    /// </summary>
    Task<string> DownloadDependencyAsync(ProductDependencyInfo dependencyInfo, string targetLocation, IProgress<int> progress, CancellationToken ct);
}
