/*
 * Immutable result of resolving a dependency. It holds the catalog's id, name, URL and arguments,
 * plus the install decision worked out from its conditions.
 */
namespace ZENLELIX.Installer.Services.Dependencies.Entities;

public class ProductDependencyInfo
{
    #region Constructors

    public ProductDependencyInfo(string id, string name, bool shouldInstall, string? downloadUri = null, string? installationArgs = null)
    {
        Id = id;
        Name = name;
        ShouldInstall = shouldInstall;
        DownloadUri = downloadUri;
        InstallationArgs = installationArgs;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The catalog's Id string as stored there; lookup compares it to the requested id as a GUID.
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// Gets dependency display name to be shown to uesr in GUI.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets whether prerequisite identified by <see cref="Id"/> should be installed or skipped.
    /// </summary>
    public bool ShouldInstall { get; }

    /// <summary>
    /// Gets an URI of prerequisip to download if <see cref="ShouldInstall"/> equals true.
    /// </summary>
    public string? DownloadUri { get; }

    /// <summary>
    /// Carries the catalog entry's Args string unchanged.
    /// </summary>
    public string? InstallationArgs { get; }

    #endregion
}
