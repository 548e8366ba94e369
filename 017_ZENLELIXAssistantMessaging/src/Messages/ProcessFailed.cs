/*
 * Holds the same four strings as the started and completed messages; since its shape matches
 * theirs, receivers can tell them apart only by type.
 */
namespace ZENLELIX.Assistant.Messaging.Messages;

public class ProcessFailed
{
    public ProcessFailed(string installationProcessId, string productId, string productName, string majorVersion) 
    {
		InstallationProcessId = installationProcessId;
		ProductId = productId;
		ProductName = productName;
		MajorVersion = majorVersion; 
    }

	public string InstallationProcessId { get; }
	public string ProductId { get; }
	public string ProductName { get; }
	public string MajorVersion { get; }
}
