/*
 * Builds the per-user and machine-wide paths of a product's LicenseMode.txt, under a Licensing
 * folder inside local or common application data.
 */
namespace ZENLELIX.Assistant.Services.Licensing.FilePaths;

internal class ProductLicensePathService : IProductLicensePathService
{
    private const string COMPANY_FOLDER = "Contoso Engineering";
    private const string LICENSING_FOLDER = "Licensing";
    private const string LICENSE_MODE_FILENAME = "LicenseMode.txt";

    /// <summary>
    /// Both base folders are worked out once, when the type is first used.
    /// </summary>
    private static string USER_LICENSE_BASE_LOCATION = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), COMPANY_FOLDER, LICENSING_FOLDER);

    private static string
        COMMON_LICENSE_BASE_LOCATION = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), COMPANY_FOLDER, LICENSING_FOLDER);

    /// <summary>
    /// Unlike the level paths, name and version are separate folders, so "Designer" and "5" give
    /// Licensing\Designer\5\LicenseMode.txt.
    /// </summary>
    public string GetUserLicenseFilePath(string productName, string majorVersion)
    {
        return Path.Combine(USER_LICENSE_BASE_LOCATION, productName, majorVersion, LICENSE_MODE_FILENAME);
    }

    public string GetCommonLicenseFilePath(string productName, string majorVersion)
    {
        return Path.Combine(COMMON_LICENSE_BASE_LOCATION, productName, majorVersion, LICENSE_MODE_FILENAME);
    }
}
