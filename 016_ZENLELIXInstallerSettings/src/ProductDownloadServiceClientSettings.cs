/*
 * Options bound from "ProductDownloadServiceClientSettings", holding only a timeout in seconds.
 */
namespace ZENLELIX.Installer.Settings
{
    public class ProductDownloadServiceClientSettings
    {
        public int TimeoutSeconds { get; set; }
    }
}
