/*
 * Declares enumeration of registry entries for installed products.
 */
using System.Collections.Generic;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.InstalledProductsService;

public interface IProductRegistryFinder
{
    IEnumerable<ProductRegistryEntry> GetInstalledProductsRegistryEntries();

}
