/*
 * Reports that the installer finished its work for one product's major version, named only by id,
 * name and major version; the parameterless constructor leaves all three empty.
 */
namespace ZENLELIX.Installer.Messages
{
    public class ProcessCompletedNotification
    {
        public string ProductId { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public string MajorVersion { get; set; } = string.Empty;

        public ProcessCompletedNotification(string productId, string productName, string majorVersion)
        {
            ProductId = productId;
            ProductName = productName;
            MajorVersion = majorVersion;
        }

        public ProcessCompletedNotification() { }
    }
}
