using ZENLELIX.Assistant.Entities.Enums;

namespace ZENLELIX.Assistant.Entities
{
    /// <summary>
    /// Represents a single ZENLELIX product available for the user to download and install.
    /// </summary>
    public class Product
    {
        #region Properties

        /// <summary>
        /// Built by plain concatenation with no separator, so two different name and version pairs
        /// can yield the same key, e.g. "A1" + "2" and "A" + "12" both give "A12".
        /// </summary>
        public string Id => $"{ProductName}{Version}";

        /// <summary>
        /// Gets the major version of a product.
        /// </summary>
        public string MajorVersion { get; init; } = string.Empty;

        /// <summary>
        /// Gets the URL of a ZIP file containing a product's installer.
        /// </summary>
        public string InstallationDownload { get; init; } = string.Empty;

        /// <summary>
        /// Gets the name of a product.
        /// </summary>
        public string ProductName { get; init; } = string.Empty;

        /// <summary>
        /// Gets the URL of a product's readme file.
        /// </summary>
        public string Readme { get; init; } = string.Empty;

        /// <summary>
        /// Gets the product's version number.
        /// </summary>
        public string Version { get; init; } = string.Empty;

        /// <summary>
        /// Gets the product's release date.
        /// </summary>
        public string ReleaseDate { get; init; } = string.Empty;

        /// <summary>
        /// Gets the URL of the product's release notes in a web page format.
        /// </summary>
        public string ReleaseNotes { get; init; } = string.Empty;

        /// <summary>
        /// Gets or sets the product's minor upgrades.
        /// </summary>
        public IEnumerable<Product> MinorUpgrades { get; set; } = new List<Product>();

        /// <summary>
        /// Gets or sets the product's major upgrades.
        /// </summary>
        public IEnumerable<Product> MajorUpgrades { get; set; } = new List<Product>();

        /// <summary>
        /// Gets if installed.
        /// </summary>
        public bool IsInstalled { get; set; } = false;

        /// <summary>
        /// Gets the version as a System.Version.
        /// </summary>
        public System.Version? VersionParsed => System.Version.TryParse(Version, out System.Version? v) ? v : null;

        /// <summary>
        /// Gets the release date as a System.DateTime.
        /// </summary>
        public DateTime ReleaseDateParsed => DateTime.TryParseExact(ReleaseDate, "dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture, 
            System.Globalization.DateTimeStyles.None, out DateTime d) ? d : DateTime.MinValue;

        /// <summary>
        /// Gets the URL of the product's logo image (in blue color).
        /// </summary>
        public string LogoBlue { get; init; } = string.Empty;

        /// <summary>
        /// Gets the URL of the product's logo image (in white color).
        /// </summary>
        public string LogoWhite { get; init; } = string.Empty;

        /// <summary>
        /// Gets the URL of the product's own logo image (if any).
        /// </summary>
        public string LogoProduct { get; init; } = string.Empty;

        /// <summary>
        /// Gets the registry location containing the product's installation information.
        /// </summary>
        public string RegistryKey { get; init; } = string.Empty;

        /// <summary>
        /// The licence type in effect, kept beside the user-level and common-level values it may be
        /// chosen from.
        /// </summary>
        public string ProductLicenseType { get; set; } = string.Empty;

        /// <summary>
        /// The licence type held at user level; empty when none was found.
        /// </summary>
        public string UserProductLicenseType { get; set; } = string.Empty;

        /// <summary>
        /// The licence type held at common level; empty when none was found.
        /// </summary>
        public string CommonProductLicenseType { get; set; } = string.Empty;

        /// <summary>
        /// Choices offered for the licence type, each with a Key and a Description.
        /// </summary>
        public IEnumerable<ProductLicenseType> AvailableProductLicenseTypes { get; set; } = new List<ProductLicenseType>();

        /// <summary>
        /// Records which setting the licence type in ProductLicenseType came from; None until one
        /// is assigned.
        /// </summary>
        public ProductLicenseSource ProductLicenseSource { get; set; } = ProductLicenseSource.None;

        /// <summary>
        /// Stored as text rather than as a ProductLicenseSource value.
        /// </summary>
        public string DefaultLicenseMode { get; set; } = string.Empty;

        public string CommonLicenseFilePath { get; set; } = string.Empty;

        public string UserLicenseFilePath { get; set; } = string.Empty;

        /// <summary>
        /// Only the file name is held, without a folder.
        /// </summary>
        public string ExecutableName { get; set; } = string.Empty;

        public bool HasUserLicense { get; set; } = false;

        /// <summary>
        /// Starts at zero; size in bytes when set from a download response.
        /// </summary>
        public long ContentLength { get; set; } = 0;

        /// <summary>
        /// The level in effect, kept beside the user-level and common-level values it may be chosen
        /// from.
        /// </summary>
        public string ProductLevel { get; set; } = string.Empty;

        public string UserProductLevel { get; set; } = string.Empty;

        public string CommonProductLevel { get; set; } = string.Empty;

        /// <summary>
        /// Choices offered for the level, each with a Key and a Description.
        /// </summary>
        public IEnumerable<ProductLevel> AvailableProductLevels { get; set; } = new List<ProductLevel>();

        /// <summary>
        /// Records which setting the level in ProductLevel came from; None until one is assigned.
        /// </summary>
        public ProductLevelSource ProductLevelSource { get; set; } = ProductLevelSource.None;

        public string CommonLevelFilePath { get; set; } = string.Empty;

        public string UserLevelFilePath { get; set; } = string.Empty;

        /// <summary>
        /// Stays NotSet until a folder has been picked for the common level file.
        /// </summary>
        public CommonLevelFileLocation CommonLevelTextLocation { get; set; } = CommonLevelFileLocation.NotSet;

        #endregion
    }

    /// <summary>
    /// A single selectable level, shown by its Description and identified by its Key.
    /// </summary>
    public class ProductLevel
    {
        public string Key { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;
    }

    /// <summary>
    /// A single selectable licence type, shown by its Description and identified by its Key.
    /// </summary>
    public class ProductLicenseType
    {
        public string Key { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;
    }

    /// <summary>
    /// NotSet comes first, so it is the default value of the enum.
    /// </summary>
    public enum CommonLevelFileLocation
    {
        NotSet,
        ApplicationFolder,
        ProgramDataFolder,
    }
}
