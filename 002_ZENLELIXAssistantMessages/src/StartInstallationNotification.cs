/*
 * Carries a request to install one product's major version: the address to download it from, the
 * product's id and name, and the expected download size in bytes. Both constructors give the same
 * fields.
 */
namespace ZENLELIX.Assistant.Messages
{
    public class StartInstallationNotification
    {
        public string DownloadUri { get; set; } = string.Empty;
        public string ProductId { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public string MajorVersion { get; set; } = string.Empty;
        public long KnownContentLength { get; set; }

        public StartInstallationNotification(string downloadUri, string productId, string productName, string majorVersion, long knownContentLength)
        {
            DownloadUri = downloadUri;
            ProductId = productId;
            ProductName = productName;
            MajorVersion = majorVersion;
            KnownContentLength = knownContentLength;
        }

        /// <summary>
        /// Leaves every string empty and the length zero until the setters run.
        /// </summary>
        public StartInstallationNotification() { }
    }
}
