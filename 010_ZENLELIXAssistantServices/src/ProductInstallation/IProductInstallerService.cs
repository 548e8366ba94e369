/*
 * Declares install, update and uninstall of a product major version from a download URI. Each
 * operation is async, takes a process id and known content length, can be cancelled, and returns a
 * FluentResults Result.
 */
using FluentResults;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.ProductInstallation;

public interface IProductInstallerService
{
    /// <summary>
    /// Only update accepts a common license type, a level and their file paths, and each defaults
    /// to null when omitted.
    /// </summary>
    Task<Result> UpdateAsync(string installationProcessId, string productId, string productName, string majorVersion, string downloadUri, long knownContentLength, string commonLicenseType = null, string commonLicenseTypeFilePath = null, string commonLevel = null, string commonLevelFilePath = null, CancellationToken ct = default);
    Task<Result> InstallAsync(string installationProcessId, string productId, string productName, string majorVersion, string downloadUri, long knownContentLength, CancellationToken ct = default);
    Task<Result> UninstallAsync(string installationProcessId, string productId, string productName, string majorVersion, string downloadUri, long knownContentLength, CancellationToken ct = default);
}
