using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZENLELIX.Assistant.UI.ViewModels.Product;
using ZENLELIX.Assistant.UI.Models;
using ZENLELIX.Assistant.Entities;
using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Assistant.UI.Services;

/// <summary>
/// Product view model factory
/// This provides factory methods to create specific product-related view models.
/// </summary>
internal class ProductViewModelFactory : IProductViewModelFactory
{
    private readonly IServiceProvider _serviceProvider;

    public ProductViewModelFactory(IServiceProvider _serviceProvider)
    {
        this._serviceProvider = _serviceProvider;
    }

    /// <summary>
    /// Creates a new instance of the <see cref="AvailableProductGroupViewModel"/> class.
    /// </summary>
    /// <param name="productName">The name of the product.</param>
    /// <param name="majorVersion">The major version of the product.</param>
    /// <param name="products">The collection of products.</param>
    /// <returns>
    /// A new instance of the <see cref="AvailableProductGroupViewModel"/> class.
    /// </returns>
    public AvailableProductGroupViewModel CreateAvailableProductGroupViewModel(string productName, string majorVersion, IEnumerable<Product> products)
    {
        // Resolved from the container, so each call gets whatever lifetime the registration gives.
        AvailableProductGroupViewModel vm = _serviceProvider.GetRequiredService<AvailableProductGroupViewModel>();

        // Newest version first, so the first item is the latest release of this major version.
        vm.Products = new ObservableCollection<ProductModel>(
            products
            .OrderByDescending(product => product.VersionParsed) // The groups are not sorted in the data, so we need to sort them here.
            .Select(product => new ProductModel(product))
        );

        // An empty product list leaves Product unset rather than throwing from First().
        if (vm.Products.Any())
        {
            vm.Product = vm.Products.First();
        }

        vm.MajorVersion = majorVersion;
        vm.ProductName = productName;

        return vm;
    }

    public InstalledProductViewModel CreateInstalledProductViewModel(Product product)
    {
        // The product is wrapped in a new ProductModel on every call, so view models never share
        // one model instance.
        InstalledProductViewModel vm = _serviceProvider.GetRequiredService<InstalledProductViewModel>();
        vm.Product = new ProductModel(product);
        return vm;
    }
}
