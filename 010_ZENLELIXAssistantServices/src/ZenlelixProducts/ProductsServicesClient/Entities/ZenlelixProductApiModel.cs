/*
 * Describes one product as it arrives in the catalog JSON; AutoMapper later maps it to a Product
 * entity. Attributes bind keys containing spaces. Unattributed properties bind by name,
 * case-insensitively under the web defaults GetFromJsonAsync uses.
 */
using System.Text.Json.Serialization;

namespace ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Entities;

public class ZenlelixProductApiModel
{
  public bool IsInstalled { get; set; }

  /// <summary>
  ///   The major version number.
  ///   This is different than a <see cref="System.Version" />
  ///   which has 4 different numbers instead of 2
  /// </summary>
  [JsonPropertyName("Version")]
  public string MajorVersion { get; set; } = string.Empty;

  /// <summary>
  /// A JSON key containing a space, so only this attribute can bind it.
  /// </summary>
  [JsonPropertyName("Installation Download")]
  public string InstallationDownload { get; set; } = string.Empty;

  /// <summary>
  /// The "Item Class" key is what becomes ProductName, the value the installed-products match
  /// compares with registry names.
  /// </summary>
  [JsonPropertyName("Item Class")]
  public string ProductName { get; set; } = string.Empty;

  [JsonPropertyName("Item License Type")]
  public string ProductLicenseType { get; set; } = string.Empty;

  public string Readme { get; set; } = string.Empty;

  /// <summary>
  /// "Minor Version" fills Version, while the "Version" key fills MajorVersion above. The
  /// installed-products match compares against this value.
  /// </summary>
  [JsonPropertyName("Minor Version")]
  public string Version { get; set; } = string.Empty;

  [JsonPropertyName("Release Date")]
  public string ReleaseDate { get; set; } = string.Empty;

  [JsonPropertyName("Release Notes")]
  public string ReleaseNotes { get; set; } = string.Empty;

  public string LogoBlue { get; set; } = string.Empty;

  public string LogoWhite { get; set; } = string.Empty;

  public string LogoProduct { get; set; } = string.Empty;

  public string RegistryKey { get; set; } = string.Empty;

  public string ExecutableName { get; set; } = string.Empty;

  /// <summary>
  /// Lists the license modes offered. A missing key leaves an empty list rather than null.
  /// </summary>
  [JsonPropertyName("LicenseMode")]
  public IEnumerable<KeyName> AvailableProductLicenseTypes { get; set; } = new List<KeyName>();

  [JsonPropertyName("Levels")]
  public IEnumerable<KeyName> AvailableProductLevels{ get; set; } = new List<KeyName>();

  public string DefaultLicenseMode { get; set; } = string.Empty;

  /// <summary>
  /// A missing key keeps 0, whereas an explicit JSON null sets null.
  /// </summary>
  [JsonPropertyName("Content-Length")]
  public long? ContentLength { get; set; } = 0;

  public string LevelTextLocation { get; set; } = string.Empty;
}
