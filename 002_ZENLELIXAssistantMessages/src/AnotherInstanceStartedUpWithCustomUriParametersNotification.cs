/*
 * Message that can carry a product name and version along with the event its type marks.
 */
namespace ZENLELIX.Assistant.Messages
{
    public class AnotherInstanceStartedUpWithCustomUriParametersNotification
    {
        public string? ProductName { get; set; }
        public string? ProductVersion { get; set; }

        public AnotherInstanceStartedUpWithCustomUriParametersNotification(string productName, string productVersion)
        {
            ProductName = productName;
            ProductVersion = productVersion;
        }

        /// <summary>
        /// Leaves both properties null; the other constructor sets them from its arguments.
        /// </summary>
        public AnotherInstanceStartedUpWithCustomUriParametersNotification() { }
    }
}
