/*
 * Raised when the upgrade feed deserializes to null; only the Uri constructor sets Uri and builds
 * a message naming the feed address.
 */
namespace ZENLELIX.Assistant.AutoUpgrade.Exceptions;

internal class AutoUpgradeConfigRequestException : Exception
{
    public Uri Uri { get; }

    public AutoUpgradeConfigRequestException()
    {
    }

    public AutoUpgradeConfigRequestException(string message)
        : base(message)
    {
    }

    public AutoUpgradeConfigRequestException(string message, Exception inner)
        : base(message, inner)
    {
    }

    public AutoUpgradeConfigRequestException(Uri uri)
        : base($"Could not get auto upgrade configuration from {uri}")
    {
        Uri = uri;
    }
}
