/*
 * Declares checking whether a product is installed and keeping a clearable set of watched
 * products.
 */
using ZENLELIX.Assistant.Entities;

namespace ZENLELIX.Assistant.Services.Utilities.Interfaces;

public interface IProductRegistryWatcher
{
    bool IsProductInstalled(Product product);

    void AddToWatch(Product zenlelixProduct);

    void ClearWatch();
}
