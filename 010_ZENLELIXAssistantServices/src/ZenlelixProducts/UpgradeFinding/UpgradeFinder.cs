using ZENLELIX.Assistant.Entities;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.UpgradeFinding;

/// <summary>
/// Upgrades are matched on ProductName and parsed version. A product whose version did not parse is
/// never a candidate and never has upgrades.
/// </summary>
internal class UpgradeFinder : IUpgradeFinder
{
  /// <summary>
  ///   Determines is this product has upgrades available where these upgrades have the
  ///   same major version but higher minor version than the current product
  /// </summary>
  /// <returns></returns>
  public IEnumerable<Product> FindMinorUpgrades(Product zenlelixProduct, IEnumerable<Product> allProducts)
  {
    // Without a parsed version there is nothing to compare, so an empty list is returned rather
    // than null.
    if (zenlelixProduct.VersionParsed == null) return new List<Product>();

    // The comparison is strictly greater, so the product's own version is excluded. For example,
    // 5.2 gets 5.3 and 5.10 but not 6.0.
    var minorUpgrades = allProducts.Where(product =>
                                           product.ProductName == zenlelixProduct.ProductName &&
                                           product.VersionParsed != null &&
                                           product.VersionParsed.Major == zenlelixProduct.VersionParsed.Major &&
                                           product.VersionParsed > zenlelixProduct.VersionParsed);

    return minorUpgrades.OrderBy(x => x.VersionParsed);
  }

  /// <summary>
  ///   Determines is this product has major upgrades available where these upgrades have a
  ///   higher major version than the current product
  /// </summary>
  /// <returns></returns>
  public IEnumerable<Product> FindMajorUpgrades(Product zenlelixProduct, IEnumerable<Product> allProducts)
  {
    if (zenlelixProduct.VersionParsed == null) return new List<Product>();

    // Any higher major counts, whatever its minor, so 5.2 gets 6.0 and 7.1. The result is lazy
    // over allProducts and sorted ascending.
    var majorUpgrades = allProducts.Where(product =>
                                           product.ProductName == zenlelixProduct.ProductName &&
                                           product.VersionParsed != null &&
                                           product.VersionParsed.Major > zenlelixProduct.VersionParsed.Major);

    return majorUpgrades.OrderBy(x => x.VersionParsed);
  }
}
