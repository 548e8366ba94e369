/*
 * Tells where a product's license type came from; Product starts each at None.
 */
namespace ZENLELIX.Assistant.Entities.Enums
{
    public enum ProductLicenseSource
    {
        None,
        Default,
        User,
        System,
        CloudLicense
    }
}
