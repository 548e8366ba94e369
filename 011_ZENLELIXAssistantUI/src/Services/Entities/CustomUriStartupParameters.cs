/*
 * Immutable product name and version pair that identifies which product a custom URI startup
 * request is for.
 */
namespace ZENLELIX.Assistant.UI.Services.Entities;

public class CustomUriStartupParameters
{
    public CustomUriStartupParameters(string productName, string productVersion)
    {
        ProductName = productName;
        ProductVersion = productVersion;
    }

    public string ProductName { get; }
    public string ProductVersion { get; }
}
