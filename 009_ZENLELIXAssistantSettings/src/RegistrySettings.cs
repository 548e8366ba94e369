/*
 * Holds a base products path and a version key name, both of which stay empty until configured.
 */
namespace ZENLELIX.Assistant.Settings
{
    public class RegistrySettings
    {
        public string LocalMachineBaseProductsPath { get; set; } = string.Empty;
        public string ProductVersionKeyName { get; set; } = string.Empty;
    }
}
