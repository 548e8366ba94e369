/*
 * Immutable message naming an installation process and its product id, name and major version,
 * each stored exactly as passed with no validation.
 */
namespace ZENLELIX.Assistant.Messaging.Messages;

public class ProcessStarted
{
    public ProcessStarted(string installationProcessId, string productId, string productName, string majorVersion) 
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
