/*
 * JSON shape of one entry in the dependency catalog that InstallationDependenciesService
 * downloads. Its Conditions go to the conditions validator, and its Id, Name, Url and Args are
 * copied into ProductDependencyInfo.
 */
using System.Text.Json.Serialization;

namespace ZENLELIX.Installer.Services.Dependencies.Entities;

internal class ProductDependency
{
    /// <summary>
    /// Gets or sets a GUID that determines product uniqueness for each product.
    /// </summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets a value indicating whether product should be downloaded from web.
    /// </summary>
    public bool DownloadFromWeb { get; set; }

    /// <summary>
    /// Gets or sets a unique product name.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets an installation arguments that should be passed to product installer.
    /// </summary>
    public string Args { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets a product URL.
    /// </summary>
    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets whether a package is an InstallShield package and should be
    /// installed using defined installshield flag.
    /// </summary>
    public string InstallshieldFlag { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets a list of conditions that should be processed in order to determine whether passed product
    /// should be installed or skipped.
    /// </summary>
    public List<Condition> Conditions { get; set; } = new();
}

/// <summary>
/// One registry check: the key path, the value name inside it, the expected data and the comparison
/// to apply. The fields are strings, so the comparison type is chosen at runtime from what parses.
/// </summary>
internal class Condition
{
    /// <summary>
    /// RunIf is read from JSON as the member name, not a number, so renaming members breaks
    /// existing catalogs.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public RunIf RunIf { get; set; }

    public string RegistryKey { get; set; } = string.Empty;

    public string RegistryValue { get; set; } = string.Empty;

    public string ValueData { get; set; } = string.Empty;
}
