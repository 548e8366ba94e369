/*
 * Reads a product's level from a machine-wide text file and a per-user text file and decides which
 * one applies. Its other members come from the base ProductLevelSetterService.
 */
using ZENLELIX.Assistant.Services.Licensing.Entities;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Utilities.Licensing;
using ZENLELIX.Core.Utilities.RegistryPathFinding;
using FluentResults;
using Microsoft.Extensions.Logging;


namespace ZENLELIX.Assistant.Services.Licensing;

internal class ProductLevelService(
    IRegistryPathFinder _registryPathFinder,
    IResultProvider _resultProvider,
    ILogger<ProductLevelService> _logger)
    : ProductLevelSetterService(_registryPathFinder, _resultProvider, _logger), IProductLevelService,
        IProductLevelSetterService
{
    private const string UNDEFINED_LEVEL = "none";

    /// <summary>
    /// The common file is read first, and a user file whose text is neither empty nor "none" then
    /// overrides it. Text is used untrimmed, so "none" followed by a newline counts as a real
    /// level, and read errors propagate. Example: common "A" with user "none" gives applicable "A",
    /// source System, user "none" and common "A".
    /// </summary>
    public async Task<ProductLevelInfo> ReadProductLevelAsync(string userLevelFilePath, string commonLevelFilePath)
    {
        string? userLevelText;
        var commonLevel = string.Empty;
        var userLevel = string.Empty;
        var applicableLevel = string.Empty;
        // If neither file is usable, the result has an empty applicable level and source None,
        // because this reader has no default.
        var licenseSource = ZENLELIX.Assistant.Entities.Enums.ProductLevelSource.None;

        // read the common level file if applicable
        if (File.Exists(commonLevelFilePath) &&
            (userLevelText = await File.ReadAllTextAsync(commonLevelFilePath)) != null &&
            !String.IsNullOrEmpty(userLevelText))
        {
            commonLevel = userLevelText;
            applicableLevel = userLevelText;
            licenseSource = ZENLELIX.Assistant.Entities.Enums.ProductLevelSource.System;
        }

        if (File.Exists(userLevelFilePath) &&
            (userLevelText = await File.ReadAllTextAsync(userLevelFilePath)) != null &&
            !String.IsNullOrEmpty(userLevelText) &&
            userLevelText != UNDEFINED_LEVEL)
        {
            userLevel = userLevelText;
            applicableLevel = userLevelText;
            licenseSource = ZENLELIX.Assistant.Entities.Enums.ProductLevelSource.User;
        }
        else
        {
            // A user file that is missing, empty or "none" reports the user level as "none", never
            // as empty.
            userLevel = UNDEFINED_LEVEL;
        }

        return new ProductLevelInfo(applicableLevel, licenseSource, userLevel, commonLevel);
    }
}
