/*
 * Immutable message holding a product name and version, both set once in the constructor and
 * stored without any null or format check.
 */
namespace ZENLELIX.Assistant.Messaging.Messages;

public class AnotherInstanceStartedUpWithCustomUriParameters
{
    public AnotherInstanceStartedUpWithCustomUriParameters(string productName, string productVersion)
    {
        ProductName = productName;
        ProductVersion = productVersion;
    }

    public string ProductName { get; }
    public string ProductVersion { get; }
}
