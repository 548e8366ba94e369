/*
 * Message carrying a download URI, product ID, name and major version, an expected content length,
 * and four optional license and level values with their file paths.
 */
namespace ZENLELIX.Assistant.Messages
{
    public class StartUpdateNotification
    {
        /// <summary>
        /// These four strings start as empty rather than null when no constructor argument sets
        /// them.
        /// </summary>
        public string DownloadUri { get; set; } = string.Empty;
        public string ProductId { get; set; } = string.Empty;
        public string ProductName { get; set; } = string.Empty;
        public string MajorVersion { get; set; } = string.Empty;

        public long KnownContentLength { get; set; }
        public string? CommonLicenseType { get; set; }
        public string? CommonLevel { get; set; }
        public string? CommonLevelFilePath { get; set; }
        public string? CommonLicenseTypeFilePath { get; set; }

        /// <summary>
        /// The last four arguments default to null; the file-path arguments take license type
        /// before level.
        /// </summary>
        public StartUpdateNotification(string downloadUri, string productId, string productName, string majorVersion, long knownContentLength, string? commonLicenseType = null, string? commonLevel = null, string? commonLicenseTypeFilePath = null, string? commonLevelFilePath = null)
        {
            DownloadUri = downloadUri;
            ProductId = productId;
            ProductName = productName;
            MajorVersion = majorVersion;
            KnownContentLength = knownContentLength;
            CommonLevel = commonLevel;
            CommonLicenseType = commonLicenseType;
            CommonLicenseTypeFilePath = commonLicenseTypeFilePath;
            CommonLevelFilePath = commonLevelFilePath;
        }

        /// <summary>
        /// Leaves the required strings empty, KnownContentLength zero and the optional values null.
        /// </summary>
        public StartUpdateNotification() { }
    }
}
