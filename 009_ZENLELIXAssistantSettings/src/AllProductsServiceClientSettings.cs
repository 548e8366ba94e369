/*
 * Carries one service client's timeout in seconds and its base URI, both filled from
 * configuration.
 */
namespace ZENLELIX.Assistant.Settings
{
    public class AllProductsServiceClientSettings
    {
        public int TimeoutSeconds { get; set; }
        public string BaseUri { get; set; } = string.Empty;
    }
}
