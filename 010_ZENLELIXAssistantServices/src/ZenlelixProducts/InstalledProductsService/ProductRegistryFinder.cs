/*
 * Lists installed products by walking two levels of subkeys under a configured local-machine
 * registry path: one subkey per product, then one per version beneath it. For each version key it
 * reads the configured version value through the registry path finder. It then yields an entry
 * pairing the product subkey name with that value. The method is an iterator, so registry access
 * happens only as the caller enumerates, and open keys are disposed when enumeration finishes or
 * stops early.
 */
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Core.Utilities.RegistryPathFinding;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.InstalledProductsService;

class ProductRegistryFinder : IProductRegistryFinder
{
    private readonly IOptions<RegistrySettings> _registrySettings;
    private readonly ILogger<ProductRegistryFinder> _logger;
    private readonly IRegistryPathFinder _registryPathFinder;

    public ProductRegistryFinder(
        IOptions<RegistrySettings> _registrySettings,
        ILogger<ProductRegistryFinder> _logger,
        IRegistryPathFinder _registryPathFinder)
    {
        this._registrySettings = _registrySettings;
        this._logger = _logger;
        this._registryPathFinder = _registryPathFinder;
    }

    public IEnumerable<ProductRegistryEntry> GetInstalledProductsRegistryEntries()
    {
        // A missing base key is logged as an error and produces an empty sequence instead of an
        // exception.
        using var baseProductsRegistryKey = Registry.LocalMachine.OpenSubKey(_registrySettings.Value.LocalMachineBaseProductsPath);
        if (baseProductsRegistryKey is null)
        {
            _logger.LogError("ProductRegistryFinder could not find regisrty path " + _registrySettings.Value.LocalMachineBaseProductsPath);
            yield break;
        }
        var productsSubKeys = baseProductsRegistryKey.GetSubKeyNames();
        foreach (var productsSubKey in productsSubKeys)
        {
            using var productsSubKeyItem = Registry.LocalMachine.OpenSubKey(Path.Combine(_registrySettings.Value.LocalMachineBaseProductsPath, productsSubKey));
            if (productsSubKeyItem is null)
            {
                // A product key that cannot be opened is skipped without logging.
                continue;
            }
            var versionsSubkeys = productsSubKeyItem.GetSubKeyNames();
            foreach (var versionSubkey in versionsSubkeys)
            {
                // Example: base path B, product P and version subkey 2 give B\P\2; the entry holds
                // P and the value read there, not the subkey name 2.
                string registryPath = Path.Combine(_registrySettings.Value.LocalMachineBaseProductsPath, productsSubKey, versionSubkey);

                var productVersion = _registryPathFinder.GetLocalMachineKeyValue(registryPath, _registrySettings.Value.ProductVersionKeyName);
                _logger.LogInformation("Found product registry entry. Path: " + registryPath + ", Version " + productVersion);

                yield return new ProductRegistryEntry(productsSubKey, productVersion);
            }

        }
    }
}
