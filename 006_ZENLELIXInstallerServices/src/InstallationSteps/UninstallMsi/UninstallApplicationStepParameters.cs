namespace ZENLELIX.Installer.Services.InstallationSteps.UninstallMsi;

/// <summary>
/// Represents the parameters for the UninstallApplicationStep.
/// </summary>
public class UninstallApplicationStepParameters
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UninstallApplicationStepParameters"/> class.
    /// </summary>
    /// <param name="productName">The name of the product to uninstall.</param>
    /// <param name="majorVersion">The major version of the product to uninstall.</param>
    public UninstallApplicationStepParameters(string productName, string majorVersion)
    {
        // Both values are joined with a single space to make the name the product GUID is looked
        // up by, for example "Product 5".
        ProductName = productName;
        MajorVersion = majorVersion;
    }

    /// <summary>
    /// Gets the name of the product to uninstall.
    /// </summary>
    public string ProductName { get; }

    /// <summary>
    /// Gets the major version of the product to uninstall.
    /// </summary>
    public string MajorVersion { get; }
}
