/*
 * An immutable pair of the mapped product list and its owner, returned by GetAsync of both product
 * clients.
 */
using ZENLELIX.Assistant.Entities;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;

public class ProductServiceResult
{
  public ProductServiceResult(List<Product> products, ProductsOwner productsOwner)
  {
    Products = products;
    ProductsOwner = productsOwner;
  }

  public List<Product> Products { get; }
  public ProductsOwner ProductsOwner { get; }
}
