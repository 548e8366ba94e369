/*
 * Contracts for installation steps. The base exposes only a Name, and the generic forms run with
 * parameters and an id, optionally return output, and support Cancel and Rollback.
 */
namespace ZENLELIX.Installer.Services.InstallationSteps.Interfaces;

public interface IInstallationStep
{
    string Name { get; }
}

public interface IInstallationStep<TParameters> : IInstallationStep
{
    Task PerformAsync(TParameters parameters, string id, CancellationToken ct = default);

    Task Cancel();

    Task Rollback();
}

/// <summary>
/// Same as the single-parameter form, except PerformAsync returns a TOutput result.
/// </summary>
public interface IInstallationStep<TParameters, TOutput> : IInstallationStep
{
    Task<TOutput> PerformAsync(TParameters parameters, string id, CancellationToken ct = default);

    Task Cancel();

    Task Rollback();
}
