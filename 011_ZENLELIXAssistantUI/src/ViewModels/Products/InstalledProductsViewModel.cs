/*
 * Keeps the list of installed products, with one view model per product id. The base class loads
 * the initial list through GetProducts and InitializeProductViewModels. Registry change messages
 * then reconcile the list. An uninstalled product leaves only when its view model is idle and not
 * completed. A completed view model is replaced by a fresh one once the registry reports the
 * product installed. Removal and selection messages act by product id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.Services.ZenlelixProducts;
using ZENLELIX.Assistant.Services.ZenlelixProducts.InstalledProductsService;
using ZENLELIX.Assistant.UI.ViewModels.Product;
using ZENLELIX.Assistant.UI.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.Messages;
using ZENLELIX.Assistant.UI.States.Products;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;

namespace ZENLELIX.Assistant.UI.ViewModels.Products
{
    public class InstalledProductsViewModel : ProductsViewModelBase<InstalledProductViewModel>
    {
        private readonly IInstalledProductsService _zenlelixProductsService;
        private readonly IProductViewModelFactory _productViewModelFactory;

        public InstalledProductsViewModel(
            IInstalledProductsService zenlelixProductsService,
            IActiveClientDiscoveryService activeClientDiscoveryService,
            IProductViewModelFactory productViewModelFactory,
            ILogger<InstalledProductsViewModel> logger,
            IStateMachineTracker<ProductsState, ProductsTrigger> stateMachineTracker,
            IUserInfoObservableService userInfoService)
            : base(activeClientDiscoveryService, productViewModelFactory, stateMachineTracker, userInfoService)
        {
            _zenlelixProductsService = zenlelixProductsService;
            _productViewModelFactory = productViewModelFactory;

            WeakReferenceMessenger.Default.Register<RegistryChanged>(this, async (recipient, message) =>
            {
                // This handler runs for both installs and uninstalls, and the product id plus flag
                // in the log shows which branch applied.
                logger.LogInformation($"Handling {nameof(RegistryChanged)} in {nameof(InstalledProductsViewModel)}, product {message.Product.Id}, isinstalled {message.IsInstalled}");
                
                if (message.IsInstalled is false)
                {
                    // An uninstall removes the view model only when it is idle and not completed.
                    // A view model still busy, or one that is showing a completed operation, stays
                    // in the list.
                    var product = Products.FirstOrDefault(x => 
                        x.Product.Id == message.Product.Id && x.IsIdle() && !x.IsCompleted()
                    );

                    if (product is not null)
                    {
                        logger.LogInformation("Removing product " + message.Product.Id);
                        Application.Current.Dispatcher.Invoke(() => Products.Remove(product));
                    }
               }

                // When an install is reported for a view model that already reached completion,
                // the old view model is removed. A new view model is then created below.
                if (message.IsInstalled)
                {
                    var removedProduct = Products.FirstOrDefault(x => 
                        x.Product.Id == message.Product.Id && x.IsCompleted()
                    );

                    if (removedProduct is not null)
                    {
                        logger.LogInformation("Removing product " + message.Product.Id);
                        Application.Current.Dispatcher.Invoke(() => Products.Remove(removedProduct));
                    }
               }

                // The synchronous Invoke above has already removed any completed view model, so
                // this check misses it and the product gets re-added. A view model that is
                // updating to this id also counts as present, which avoids a duplicate during an
                // update.
                var productAlreadyAdded = Products.Any(x => 
                    x.Product.Id == message.Product.Id || x.IsUpdatingToProduct(message.Product.Id)
                );
                
                if (message.IsInstalled && productAlreadyAdded is false)
                {
                    logger.LogInformation("Adding product " + message.Product.Id);
                    // The view model is built and its license and level data are refreshed on the
                    // UI thread before it is added, so it appears with that data loaded.
                    await Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        var installedProductViewModel = productViewModelFactory.CreateInstalledProductViewModel(message.Product);
                        await installedProductViewModel.RefreshProductLicenseData();
                        await installedProductViewModel.RefreshProductLevelData();
                        // Another message for the same product may have added it during the awaits.
                        if (!Products.Any(x => x.Product?.Id == message.Product.Id || x.IsUpdatingToProduct(message.Product.Id)))
                        {
                            Products.Add(installedProductViewModel);
                        }
                    });
                }
            });

            // Removal matches on the exact product id. If no view model matches, nothing happens.
            WeakReferenceMessenger.Default.Register<InstalledProductRemoved>(this, (recipient, message) =>
            {
                var product = Products.FirstOrDefault(productVm => productVm.Product.Id == message.ProductId);
                if (product is not null)
                {
                    Application.Current.Dispatcher.Invoke(() => Products.Remove(product));
                }
            });

            WeakReferenceMessenger.Default.Register<InstalledProductSelected>(this,
                (recipient, message) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // SelectedProduct becomes null when no view model has the requested id.
                        SelectedProduct = Products.FirstOrDefault(vm => vm.Product.Id == message.ProductId);
                    });
                });
        }

        protected override void InitializeProductViewModels(List<Entities.Product> products)
        {
            // The initial list creates one view model per product with no grouping. Unlike the
            // registry path, the refresh methods are not called here.
            products.ForEach(product => Products.Add(_productViewModelFactory.CreateInstalledProductViewModel(product)));
        }

        protected override Task<FluentResults.Result<List<Entities.Product>>> GetProducts()
        {
            // CancellationToken.None means this fetch cannot be cancelled through this call.
            return _zenlelixProductsService.GetInstalledProductsAsync(CancellationToken.None);
        }
    }
}
