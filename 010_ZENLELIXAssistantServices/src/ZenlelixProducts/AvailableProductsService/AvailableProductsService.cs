/*
 * Builds the list of products the user can get but has not installed. One call fetches the user's
 * products and publishes the owner that came with them. It then resets the registry watcher,
 * re-registers each uninstalled product, and fills in upgrade lists measured against the full
 * fetched list. Only uninstalled entries are kept. The whole sequence runs inside the result
 * provider's TryAsync under one error code and message.
 */
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;
using ZENLELIX.Assistant.Services.ZenlelixProducts.UpgradeFinding;
using ZENLELIX.Assistant.Services.Utilities.Interfaces;
using ZENLELIX.Core.Infrastructure.FluentResults;
using FluentResults;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.AvailableProductsService;

internal class AvailableProductsService : IAvailableProductsService
{
    private readonly IUserProductsServiceClient _userProductsService;
    private readonly IProductRegistryWatcher _productRegistryWatcher;
    private readonly IPublisher<ProductsOwnerChanged> _productsOwnerChangedPublisher;
    private readonly IUpgradeFinder _upgradeFinder;
    private readonly IResultProvider _resultProvider;

    public AvailableProductsService(
        IUserProductsServiceClient _userProductsService,
        IProductRegistryWatcher _productRegistryWatcher,
        IPublisher<ProductsOwnerChanged> _productsOwnerChangedPublisher,
        IUpgradeFinder _upgradeFinder,
        IResultProvider _resultProvider)
    {
        this._userProductsService = _userProductsService;
        this._productRegistryWatcher = _productRegistryWatcher;
        this._productsOwnerChangedPublisher = _productsOwnerChangedPublisher;
        this._upgradeFinder = _upgradeFinder;
        this._resultProvider = _resultProvider;
    }

    /// <summary>
    /// Example: the client returns A (installed), B and C; the watcher ends up watching B and C,
    /// all three get upgrade lists and the license flag, and the result is [B, C].
    /// </summary>
    public async Task<Result<List<Product>>> GetAvailableProductsAsync(CancellationToken ct = default)
    {
        return await _resultProvider.TryAsync(async () =>
        {
            ProductServiceResult apiResult = await _userProductsService.GetAsync();
            ProductsOwner productsOwner = apiResult.ProductsOwner;
            // Publishing happens before any product is examined, so subscribers have already been
            // told of the owner even if a later step fails.
            await _productsOwnerChangedPublisher.PublishAsync(new ProductsOwnerChanged(productsOwner));

            List<Product> zenlelixProducts = apiResult.Products;
            // Clearing first makes the watch set hold only this call's uninstalled products, not
            // ones left over from an earlier call.
            _productRegistryWatcher.ClearWatch();
            zenlelixProducts.ForEach(product =>
            {
                product.IsInstalled = _productRegistryWatcher.IsProductInstalled(product);
                if (!product.IsInstalled)
                {
                    _productRegistryWatcher.AddToWatch(product);
                }
                // Upgrades are looked up in the whole fetched list, installed products included,
                // because the installed filter is applied only at the return.
                product.MinorUpgrades = _upgradeFinder.FindMinorUpgrades(product, zenlelixProducts);
                product.MajorUpgrades = _upgradeFinder.FindMajorUpgrades(product, zenlelixProducts);
                // Set unconditionally on every fetched product, whether installed or not.
                product.HasUserLicense = true;
            });

            return zenlelixProducts.Where(product => !product.IsInstalled).ToList();
        }, "FailedToGetZenlelixProducts", "Could not get available ZENLELIX products");
    }
}
