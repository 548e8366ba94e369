/*
 * The top-level catalog response: owner details plus the product list. The client maps the whole
 * object to ProductsOwner and Products to Product entities.
 */
using System.Text.Json.Serialization;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;

internal class ZenlelixProductsApiModel
{
  [JsonPropertyName("downloadPermission")]
  public bool DownloadPermission { get; set; }

  [JsonPropertyName("contactName")]
  public string ContactName { get; set; } = string.Empty;

  [JsonPropertyName("company")]
  public string Company { get; set; } = string.Empty;

  [JsonPropertyName("licenseCustomer")]
  public string LicenseCustomer { get; set; } = string.Empty;

  [JsonPropertyName("licenseParent")]
  public string LicenseParent { get; set; } = string.Empty;

  /// <summary>
  /// A missing "products" key leaves this empty list, so callers see no products instead of null.
  /// </summary>
  [JsonPropertyName("products")]
  public List<ZenlelixProductApiModel> Products { get; set; } = new();
}
