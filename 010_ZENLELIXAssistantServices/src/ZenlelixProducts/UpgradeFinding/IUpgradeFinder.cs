/*
 * Declares finding minor and major upgrade candidates for one product within a given collection of
 * products.
 */
using ZENLELIX.Assistant.Entities;
using System.Collections.Generic;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.UpgradeFinding;

public interface IUpgradeFinder
{
    IEnumerable<Product> FindMinorUpgrades(Product zenlelixProduct, IEnumerable<Product> allProducts);
    IEnumerable<Product> FindMajorUpgrades(Product zenlelixProduct, IEnumerable<Product> allProducts);
}
