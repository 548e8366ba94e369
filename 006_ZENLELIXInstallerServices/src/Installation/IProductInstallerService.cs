/*
 * Contract for installing and uninstalling a product downloaded from a URI for a given
 * installation step, with each outcome returned as a FluentResults Result. Uninstall also takes
 * the product's name and major version.
 */
using ZENLELIX.Core.Utilities.FileDownloading;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Native;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using FluentResults;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Services.Installation;

public interface IProductInstallerService
{
    Task<Result> InstallAsync(string installationStepId, string downloadUri, long knownContentLength, CancellationToken ct = default);

    Task<Result> UninstallAsync(string installationStepId, string downloadUri, string productName, string productMajorVersion, long knownContentLength, CancellationToken ct = default);
}
