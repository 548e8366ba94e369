/*
 * Reads a product's licence type from a machine-wide text file and a per-user text file, falling
 * back to a default given by the caller. Its other members come from the base
 * ProductLicenseSetterService.
 */
using FluentResults;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Assistant.Services.Licensing.Entities;
using ZENLELIX.Core.Utilities.Licensing;
using Microsoft.Extensions.Logging;


namespace ZENLELIX.Assistant.Services.Licensing;

internal class ProductLicenseService : ProductLicenseSetterService, IProductLicenseService, IProductLicenseSetterService
{
    private const string UNDEFINED_LICENSE_MODE = "Undefined";

    public ProductLicenseService(
        IResultProvider _resultProvider,
        ILogger<ProductLicenseService> _logger) : base(_resultProvider, _logger)
    {
    }

    /// <summary>
    /// Precedence is user file over common file over defaultLicenseKey; for example common
    /// "Network" and user "Undefined" give "Network" from System.
    /// </summary>
    public async Task<ProductLicenseInfo> ReadProductLicenseAsync(
        string userLicenseFilePath, string commonLicenseFilePath, string defaultLicenseKey)
    {
        // Text is compared untrimmed, so "Undefined" with a trailing newline is taken as a real
        // licence type.
        string? userLicenseText;
        var commonLicense = string.Empty;
        var userLicense = string.Empty;
        var applicableLicense = string.Empty;
        // Common text is accepted even when it is "Undefined", and only the final default step
        // replaces it.
        var licenseSource = ZENLELIX.Assistant.Entities.Enums.ProductLicenseSource.None;

        // read the common license file if applicable
        if (File.Exists(commonLicenseFilePath) &&
            (userLicenseText = await File.ReadAllTextAsync(commonLicenseFilePath)) != null &&
            !String.IsNullOrEmpty(userLicenseText))
        {
            commonLicense = userLicenseText;
            applicableLicense = userLicenseText;
            licenseSource = ZENLELIX.Assistant.Entities.Enums.ProductLicenseSource.System;
        }

        // Unlike the level reader, a missing or skipped user file leaves userLicense empty rather
        // than setting it to a marker.
        if (File.Exists(userLicenseFilePath) &&
            (userLicenseText = await File.ReadAllTextAsync(userLicenseFilePath)) != null &&
            !String.IsNullOrEmpty(userLicenseText) &&
            userLicenseText != UNDEFINED_LICENSE_MODE)
        {
            userLicense = userLicenseText;
            applicableLicense = userLicenseText;
            licenseSource = ZENLELIX.Assistant.Entities.Enums.ProductLicenseSource.User;
        }

        // assigning the default key value if applicable
        if (string.IsNullOrEmpty(applicableLicense) || applicableLicense == UNDEFINED_LICENSE_MODE)
        {
            // Example: common "Undefined", no user file and default "Basic" give applicable
            // "Basic" with source Default, while commonLicense stays "Undefined" and userLicense
            // stays empty.
            applicableLicense = defaultLicenseKey;
            licenseSource = ZENLELIX.Assistant.Entities.Enums.ProductLicenseSource.Default;
        }

        return new ProductLicenseInfo(applicableLicense, licenseSource, userLicense, commonLicense);
    }
}
