/*
 * Flattens a product model into a string dictionary of eight named fields for telemetry.
 */
using System.Collections.Generic;
using ZENLELIX.Assistant.UI.Models;

namespace ZENLELIX.Assistant.UI.Extensions;

internal static class ProductModelExtensions
{
    #region Client-side Methods

    internal static Dictionary<string, string> ExtractTelemetryInfo(this ProductModel product)
    {
        // The dictionary starts empty and every key is distinct, so each TryAdd succeeds. A null
        // field is stored as a null value, since Dictionary allows null values.
        var telemetryInfo = new Dictionary<string, string>();
        
        telemetryInfo.TryAdd("Id", product.Id);
        telemetryInfo.TryAdd("Name", product.Name);
        telemetryInfo.TryAdd("Version", product.Version);
        telemetryInfo.TryAdd("UserLicenseType", product.UserLicenseType);
        telemetryInfo.TryAdd("UserLevel", product.UserLevel);
        telemetryInfo.TryAdd("MajorVersion", product.MajorVersion);
        telemetryInfo.TryAdd("InstallerDownloadPath", product.InstallerDownloadPath);
        telemetryInfo.TryAdd("RegistryPath", product.RegistryPath);

        return telemetryInfo;
    }

    #endregion
}
