/*
 * Keeps the list of products that can be installed, with one group per product name and major
 * version. The base class loads the list through GetProducts and InitializeProductViewModels.
 * After that, messages keep it current: registry changes add missing groups, removal messages drop
 * groups, and selection messages set SelectedProduct. All changes to the collection are marshalled
 * to the UI dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.Services.ZenlelixProducts;
using ZENLELIX.Assistant.Services.ZenlelixProducts.AvailableProductsService;
using ZENLELIX.Assistant.Services.ZenlelixProducts.InstalledProductsService;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Assistant.UI.Messages;
using ZENLELIX.Assistant.UI.States.Products;
using ZENLELIX.Assistant.UI.ViewModels.Product;
using ZENLELIX.Assistant.UI.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using ZENLELIX.Assistant.UI.Services;
using ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;

namespace ZENLELIX.Assistant.UI.ViewModels.Products
{
    /// <summary>
    /// Each item is a group view model. Lookups by name and major version go to the group; lookups
    /// by id go to its Product.
    /// </summary>
    public class AvailableProductsViewModel : ProductsViewModelBase<AvailableProductGroupViewModel>
    {
        private readonly IAvailableProductsService _zenlelixProductsService;
        private readonly IProductViewModelFactory _productViewModelFactory;

        public AvailableProductsViewModel(
            IAvailableProductsService zenlelixProductsService,
            IActiveClientDiscoveryService activeClientDiscoveryService,
            IProductViewModelFactory productViewModelFactory,
            ILogger<AvailableProductsViewModel> logger,
            IStateMachineTracker<ProductsState, ProductsTrigger> stateMachineTracker, 
            IUserInfoObservableService userInfoService)
            : base(activeClientDiscoveryService, productViewModelFactory, stateMachineTracker, userInfoService)
        {
            _zenlelixProductsService = zenlelixProductsService;
            _productViewModelFactory = productViewModelFactory;

            // A registry change adds a group only if the product is not installed, no group exists
            // yet for its name and major version, and the user holds a license for it.
            WeakReferenceMessenger.Default.Register<RegistryChanged>(this, (recipient, message) =>
            {
                // This check matches on the pair (ProductName, MajorVersion). Two builds of the
                // same major version therefore share one group.
                var productAlreadyAdded =
                    Products.Any(productViewModel => (productViewModel.MajorVersion == message.Product.MajorVersion &&
                                                      productViewModel.ProductName == message.Product.ProductName)
                    );

                if (message.IsInstalled is false && productAlreadyAdded is false && message.Product.HasUserLicense)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Checked again on the UI thread, since another message for the same pair
                        // may have added its group after the check above.
                        if (Products.Any(productViewModel => productViewModel.MajorVersion == message.Product.MajorVersion &&
                                                             productViewModel.ProductName == message.Product.ProductName))
                        {
                            return;
                        }

                        // A group created from a message starts with just the one product that the
                        // message carried.
                        Products.Add(productViewModelFactory.CreateAvailableProductGroupViewModel(
                            productName: message.Product.ProductName,
                            majorVersion: message.Product.MajorVersion,
                            products: [message.Product]));
                    });
                }
            });

            WeakReferenceMessenger.Default.Register<AvailableProductGroupRemoved>(this, (recipient, message) =>
            {
                // Removal matches on name and major version, so the whole group goes. If no group
                // matches, nothing happens.
                var product = Products.FirstOrDefault(productViewModel =>
                    productViewModel.MajorVersion == message.MajorVersion &&
                    productViewModel.ProductName == message.ProductName);

                if (product is not null)
                {
                    Application.Current.Dispatcher.Invoke(() => Products.Remove(product));
                }
            });

            WeakReferenceMessenger.Default.Register<AvailableProductSelected>(this,
                (recipient, message) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // SelectedProduct becomes null when no group's Product has the requested
                        // id.
                        SelectedProduct = Products.FirstOrDefault(vm => vm.Product.Id == message.ProductId);
                    });
                });
        }

        protected override void InitializeProductViewModels(List<Entities.Product> products)
        {
            // Products are grouped by the name and major version pair. For example, A 2.1, A 2.3
            // and B 1.0 make two groups: (A, 2) with two products and (B, 1) with one. LINQ
            // GroupBy keeps groups in the order their keys first appear.
            products.GroupBy(product => new { product.ProductName, product.MajorVersion })
                .ForEach(productGroup =>
                    Products.Add(_productViewModelFactory.CreateAvailableProductGroupViewModel(
                            productName: productGroup.Key.ProductName,
                            majorVersion: productGroup.Key.MajorVersion,
                            products: productGroup.ToList())
                    )
                );
        }

        protected override Task<FluentResults.Result<List<Entities.Product>>> GetProducts()
        {
            // CancellationToken.None means this fetch cannot be cancelled through this call.
            return _zenlelixProductsService.GetAvailableProductsAsync(CancellationToken.None);
        }
    }
}
