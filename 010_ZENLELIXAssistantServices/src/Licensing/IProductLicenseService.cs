/*
 * Declares async reading of product license info from user and common license files, with a
 * default license key, on top of the inherited setter operations.
 */
using ZENLELIX.Assistant.Services.Licensing.Entities;
using ZENLELIX.Core.Utilities.Licensing;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.Licensing;

public interface IProductLicenseService : IProductLicenseSetterService
{
    Task<ProductLicenseInfo> ReadProductLicenseAsync(string userLicenseFilePath, string commonLicenseFilePath, string defaultLicenseKey);
}
