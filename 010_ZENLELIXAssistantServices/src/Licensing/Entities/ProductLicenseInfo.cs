/*
 * Immutable result of a product licence read: the licence type that applies, whether it came from
 * the user file, the common file or the default, and both raw file values.
 */
using ZENLELIX.Assistant.Entities.Enums;


namespace ZENLELIX.Assistant.Services.Licensing.Entities;

public class ProductLicenseInfo(
    string applicableLicenseType,
    ProductLicenseSource applicableLicenseSource,
    string userLicenseType,
    string commonLicenseType)
{
    public string ApplicableLicenseType { get; } = applicableLicenseType;
    public ProductLicenseSource ApplicableLicenseSource { get; } = applicableLicenseSource;
    public string UserLicenseType { get; } = userLicenseType;
    public string CommonLicenseType { get; } = commonLicenseType;
}
