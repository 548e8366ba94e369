/*
 * Declares how to get common and per-user license file paths for a product and major version.
 */
namespace ZENLELIX.Assistant.Services.Licensing.FilePaths;
public interface IProductLicensePathService
{
    string GetCommonLicenseFilePath(string productName, string majorVersion);
    string GetUserLicenseFilePath(string productName, string majorVersion);
}
