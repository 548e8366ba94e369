/*
 * Builds the list of installed products and fills in upgrade, license and level details for each
 * one. The registry finder supplies name/version pairs to match against the all-products catalog.
 * The user-products list supplies the candidates for upgrade lookups and the user-license flag.
 * License and level file paths come from the path services and are read by the license and level
 * services. On each call the registry watcher is cleared and refilled with the products found.
 */
using AutoMapper;
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Services.ZenlelixProducts.AvailableProductsService;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;
using ZENLELIX.Assistant.Services.ZenlelixProducts.UpgradeFinding;
using ZENLELIX.Assistant.Services.Licensing;
using ZENLELIX.Assistant.Services.Licensing.FilePaths;
using ZENLELIX.Assistant.Services.Utilities;
using ZENLELIX.Assistant.Services.Utilities.Interfaces;
using ZENLELIX.Core.Infrastructure.FluentResults;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.InstalledProductsService;

internal class InstalledProductsService : IInstalledProductsService
{
  private readonly IAllProductsServiceClient _allProductsService;
  private readonly IProductRegistryFinder _productRegistryFinder;
  private readonly IUpgradeFinder _upgradeFinder;
  private readonly IUserProductsServiceClient _userProductsService;
  private readonly IProductRegistryWatcher _productRegistryWatcher;
  private readonly IProductLicenseService _licenseService;
  private readonly IProductLevelService _levelService;
  private readonly IResultProvider _resultProvider;
  private readonly IProductLevelPathService _productLevelPathService;
  private readonly IProductLicensePathService _productLicensePathService;

  public InstalledProductsService(
    IAllProductsServiceClient _allProductsService, 
    IProductRegistryFinder _productRegistryFinder,
    IUpgradeFinder _upgradeFinder, 
    IUserProductsServiceClient _userProductsService,
    IProductRegistryWatcher _productRegistryWatcher, 
    IProductLicenseService _licenseService, 
    IProductLevelService _levelService, 
    IResultProvider _resultProvider, 
    IProductLevelPathService _productLevelPathService,
    IProductLicensePathService _productLicensePathService)
  {
    this._allProductsService = _allProductsService;
    this._productRegistryFinder = _productRegistryFinder;
    this._upgradeFinder = _upgradeFinder;
    this._userProductsService = _userProductsService;
    this._productRegistryWatcher = _productRegistryWatcher;
    this._licenseService = _licenseService;
    this._levelService = _levelService;
    this._resultProvider = _resultProvider;
    this._productLevelPathService = _productLevelPathService;
    this._productLicensePathService = _productLicensePathService;
  }

  public async Task<Result<List<Product>>> GetInstalledProductsAsync(CancellationToken ct = default)
  {
    // The work runs through the result provider together with an error code and a message.
    return await _resultProvider.TryAsync(GetInstalledProducts, 
      "FailedToGetAvailableProducts", "Could not get available ZENLELIX products");
  }

  private async Task<List<Product>> GetInstalledProducts()
  {
    // Materialised once so the registry is not re-read for every catalog product tested in the Any
    // below.
    var registryEntries = _productRegistryFinder.GetInstalledProductsRegistryEntries().ToList();

    var productsServiceResponse = await _allProductsService.GetAsync();
    var allProducts = productsServiceResponse.Products;
    // A product is kept only when some entry matches both name and version by exact,
    // case-sensitive string equality. For example, entry ("Foo", "2.1.0") matches ProductName
    // "Foo" with Version "2.1.0", but not Version "2.1". If the catalog lists the same name and
    // version twice, both are kept.
    var installedProducts = allProducts.Where(product =>
                                                registryEntries.Any(entry => entry.Name == product.ProductName &&
                                                                             entry.Version == product.Version))
                                       .ToList();

    var productServiceResult = await _userProductsService.GetAsync();
    var userProducts = productServiceResult.Products;

    // The watcher is cleared before the loop so it ends up watching only this call's products. If
    // an awaited step throws mid-loop, it holds only the products processed before the failure.
    _productRegistryWatcher.ClearWatch();

    foreach (var product in installedProducts)
    {
      product.IsInstalled = true;
      // Upgrades are searched only in the user's products. For example, if the installed product
      // is Foo 2.1 and the user list holds Foo 2.3 and 3.0, UpgradeFinder returns 2.3 as a minor
      // upgrade and 3.0 as a major upgrade.
      product.MinorUpgrades = _upgradeFinder.FindMinorUpgrades(product, userProducts);
      product.MajorUpgrades = _upgradeFinder.FindMajorUpgrades(product, userProducts);
      // True when any user product has the same Id.
      product.HasUserLicense =
        userProducts.Exists(userProduct => userProduct.Id == product.Id);
      product.CommonLicenseFilePath = _productLicensePathService.GetCommonLicenseFilePath(product.ProductName, product.MajorVersion);
      product.UserLicenseFilePath = _productLicensePathService.GetUserLicenseFilePath(product.ProductName, product.MajorVersion);
      // The user path, the common path and the default mode are all passed. The result carries the
      // applicable type and its source, plus the type read from each file.
      var licenseResult = await _licenseService.ReadProductLicenseAsync(product.UserLicenseFilePath,
                                                                     product.CommonLicenseFilePath, product.DefaultLicenseMode);
      product.ProductLicenseType = licenseResult.ApplicableLicenseType;
      product.ProductLicenseSource = licenseResult.ApplicableLicenseSource;
      product.UserProductLicenseType = licenseResult.UserLicenseType;
      product.CommonProductLicenseType = licenseResult.CommonLicenseType;

      // The common level path also depends on the registry key and the level text location, while
      // the user path depends only on name and major version.
      product.CommonLevelFilePath = _productLevelPathService.GetCommonLevelFilePath(product.ProductName, product.MajorVersion, product.RegistryKey, product.CommonLevelTextLocation);
      product.UserLevelFilePath = _productLevelPathService.GetUserLevelFilePath(product.ProductName, product.MajorVersion);
      var levelResult = await _levelService.ReadProductLevelAsync(product.UserLevelFilePath, product.CommonLevelFilePath);
      product.ProductLevel = levelResult.ApplicableLevel;
      product.ProductLevelSource = levelResult.ApplicableLevelSource;
      product.UserProductLevel = levelResult.UserLevel;
      product.CommonProductLevel = levelResult.CommonLevel;

      // The product is added to the watcher only after every field above is set.
      _productRegistryWatcher.AddToWatch(product);
    }

    return installedProducts;
  }
}

/// <summary>
/// An immutable name/version pair. Both values are compared by exact string equality when matching
/// against the catalog.
/// </summary>
public class ProductRegistryEntry
{
  public ProductRegistryEntry(string name, string version)
  {
    Name = name;
    Version = version;
  }

  public string Name { get; }
  public string Version { get; }
}
