/*
 * Public surface for checking, downloading and installing upgrades and for reading the installed
 * version; each method returns a FluentResults Result or Result<T>.
 */
using ZENLELIX.Assistant.AutoUpgrade.Entities;
using FluentResults;

namespace ZENLELIX.Assistant.AutoUpgrade;

public interface IAutoUpgradeService
{
    Task<Result<string>> DownloadUpgradeAsync(string installationStepId, string uri, CancellationToken ct = default);
    Task<Result<AutoUpgradeInfo>> IsAutoUpgradeAvailableAsync(string? installationStepId = null, CancellationToken ct = default);
    Task<Result> ScheduleUpgradeAsync(string installationStepId, string msixFilePath, CancellationToken ct = default);
    Result<Version> GetCurrentPackageVersion();
}
