/*
 * A key/name pair read from the JSON "key" and "name" fields. Both default to empty strings when a
 * field is absent.
 */
using System.Text.Json.Serialization;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities
{
  public class KeyName
  {
    [JsonPropertyName("key")]
    public string Key { get; set; } = string.Empty;

    [JsonPropertyName("name")]
    public string Name { get; set; } = string.Empty;
  }
}
