using System.Diagnostics.CodeAnalysis;

namespace ZENLELIX.Installer.Native;

/// <summary>
/// Contains methods for getting unique identifiers for msi products installed on the system.
/// </summary>
public interface IMsiProductGuidProvider
{
    /// <summary>
    /// Given the extracted product name from .msi file's metadata, returns the product's Globally Unique Identifier (GUID) from Windows file registry.
    /// </summary>
    /// <param name="productName">Name of the product to get GUID for.</param> 
    /// <param name="productGuid">Product GUID if it exists. Empty if it doesn't.</param>
    /// <returns><see langword="true"/> if product's GUID in the file registry exists. Otherwise, <see langword="false"/>.</returns>
    bool TryGetProductGuid(string productName, [NotNullWhen(true)] out string? productGuid);
}
