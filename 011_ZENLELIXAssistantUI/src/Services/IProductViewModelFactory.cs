/*
 * Builds product view models: one per installed product, and one per available group of products,
 * keyed by product name and major version.
 */
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.UI.ViewModels.Product;
using System.Collections.Generic;

namespace ZENLELIX.Assistant.UI.Services
{
    public interface IProductViewModelFactory
    {
        InstalledProductViewModel CreateInstalledProductViewModel(Product product);
        AvailableProductGroupViewModel CreateAvailableProductGroupViewModel(string productName, string majorVersion, IEnumerable<Product> products);
    }
}
