/*
 * Wraps a Product entity in an observable UI model. The converting constructor copies names,
 * versions, logos, upgrade flags, license and level settings, and installer details onto
 * properties. It resolves the license and level keys to readable descriptions using the product's
 * available lists. The generated observable properties raise change notifications, so bindings
 * follow later edits. The init-only properties are fixed once construction ends. The latest minor
 * upgrade is itself wrapped as a nested ProductModel.
 */
using ZENLELIX.Assistant.Entities;
using ZENLELIX.Assistant.Entities.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZENLELIX.Assistant.UI.Models
{

    public partial class ProductModel : ObservableObject
    {
        public string InstallerDownloadPath { get; init; } = string.Empty;
        public string ExecutableName { get; init; } = string.Empty;
        public string RegistryPath { get; init; } = string.Empty;
        public string Id { get; init; } = string.Empty;
        public long ContentLength { get; init; }
        public CommonLevelFileLocation CommonLevelFileLocation { get; init; }
        /// <summary>
        /// Unlike the properties above, these four have no initializer, so they stay null when the
        /// parameterless constructor is used.
        /// </summary>
        public string CommonLevelFilePath { get; init; }
        public string UserLevelFilePath { get; init; }
        public string CommonLicenseFilePath { get; init; }
        public string UserLicenseFilePath { get; init; }

        /// <summary>
        /// Leaves every property at its declared default, which is mostly empty strings; the four
        /// file-path properties stay null.
        /// </summary>
        public ProductModel()
        {
        }

        public ProductModel(Product zenlelixProduct)
        {
            Name = zenlelixProduct.ProductName;
            Version = zenlelixProduct.Version;
            MajorVersion = zenlelixProduct.MajorVersion;
            // Strips both the directory and the extension, so "a/setup.exe" becomes "setup".
            InstallerFileName = Path.GetFileNameWithoutExtension(zenlelixProduct.InstallationDownload);
            Id = zenlelixProduct.Id;
            ImageUrl = zenlelixProduct.LogoProduct;
            ImageUrlDark = zenlelixProduct.LogoWhite;
            ReleaseNotesUri = zenlelixProduct.ReleaseNotes;
            // Enumerable.Any throws on a null sequence, so both upgrade collections must be
            // non-null here.
            HasMajorUpgrades = zenlelixProduct.MajorUpgrades.Any();
            HasMinorUpgrades = zenlelixProduct.MinorUpgrades.Any();

            // The last element in list order counts as the latest upgrade. An empty list leaves
            // LatestMinorUpgrade null.
            var latestMinorUpgrade = zenlelixProduct.MinorUpgrades.LastOrDefault();
            if (latestMinorUpgrade is not null)
            {
                // Builds the upgrade through this same constructor, so its own minor upgrades are
                // wrapped in turn.
                LatestMinorUpgrade = new(latestMinorUpgrade);
                // Overwrites the flag the upgrade computed from its own data with the parent
                // product's value.
                LatestMinorUpgrade.HasMajorUpgrades = HasMajorUpgrades;
            }

            ReleaseDate = zenlelixProduct.ReleaseDateParsed;

            DefaultLicenseType = zenlelixProduct.ProductLicenseType;
            // The key starts equal to the default. DefaultLicenseType keeps the original value if
            // the key is changed later.
            LicenseTypeKey = zenlelixProduct.ProductLicenseType;
            // Finds the first available license type whose Key matches. If none matches, the key
            // itself is shown, so "trial" with no entry displays "trial".
            LicenseTypeDescription = zenlelixProduct.AvailableProductLicenseTypes.FirstOrDefault(license => license.Key == LicenseTypeKey)?.Description ?? LicenseTypeKey;

            LicenseSource = zenlelixProduct.ProductLicenseSource;
            UserLicenseType = zenlelixProduct.UserProductLicenseType;
            CommonLicenseType = zenlelixProduct.CommonProductLicenseType;
            AvailableLicenseTypes = zenlelixProduct.AvailableProductLicenseTypes;

            CommonLicenseFilePath = zenlelixProduct.CommonLicenseFilePath;
            UserLicenseFilePath = zenlelixProduct.UserLicenseFilePath;

            LevelKey = zenlelixProduct.ProductLevel;
            // Uses the same lookup-with-fallback as the license description, but over the
            // available levels.
            LevelDescription = zenlelixProduct.AvailableProductLevels.FirstOrDefault(level => level.Key == LevelKey)?.Description ?? LevelKey;

            LevelSource = zenlelixProduct.ProductLevelSource;
            UserLevel = zenlelixProduct.UserProductLevel;
            CommonLevel = zenlelixProduct.CommonProductLevel;
            AvailableLevels = zenlelixProduct.AvailableProductLevels;
            CommonLevelFileLocation = zenlelixProduct.CommonLevelTextLocation;
            CommonLevelFilePath = zenlelixProduct.CommonLevelFilePath;
            UserLevelFilePath = zenlelixProduct.UserLevelFilePath;

            InstallerDownloadPath = zenlelixProduct.InstallationDownload;
            ExecutableName = zenlelixProduct.ExecutableName;
            RegistryPath = zenlelixProduct.RegistryKey;
            ContentLength = zenlelixProduct.ContentLength;
        }

        /// <summary>
        /// The generator turns each field into a public property named without the underscore that
        /// raises PropertyChanged. Because the fields are protected, derived classes can write them
        /// directly without notification.
        /// </summary>
        [ObservableProperty]
        protected string _name = string.Empty;

        [ObservableProperty]
        protected string _version = string.Empty;

        [ObservableProperty]
        protected string _majorVersion = string.Empty;

        [ObservableProperty]
        protected string _installerFileName = string.Empty;

        [ObservableProperty]
        protected string _imageUrl = string.Empty;

        [ObservableProperty]
        protected string _imageUrlDark = string.Empty;

        [ObservableProperty]
        protected string _releaseNotesUri = string.Empty;

        [ObservableProperty]
        protected bool _hasMinorUpgrades;

        [ObservableProperty]
        protected bool _hasMajorUpgrades;

        [ObservableProperty]
        protected DateTime? _releaseDate;

        #region License

        [ObservableProperty]
        protected string _defaultLicenseType = string.Empty;

        [ObservableProperty]
        protected string _licenseTypeKey = string.Empty;

        [ObservableProperty]
        protected string _licenseTypeDescription = string.Empty;

        [ObservableProperty]
        protected ProductLicenseSource _licenseSource;

        [ObservableProperty]
        protected string _userLicenseType = string.Empty;

        [ObservableProperty]
        protected string _commonLicenseType = string.Empty;

        /// <summary>
        /// Starts as an empty list so bindings have something to enumerate before the constructor
        /// assigns the product's list.
        /// </summary>
        [ObservableProperty]
        protected IEnumerable<ProductLicenseType> _availableLicenseTypes = new List<ProductLicenseType>();

        #endregion

        #region Level

        [ObservableProperty]
        protected string _levelKey = string.Empty;

        [ObservableProperty]
        protected string _levelDescription = string.Empty;

        [ObservableProperty]
        protected ProductLevelSource _levelSource;

        [ObservableProperty]
        protected string _userLevel = string.Empty;

        [ObservableProperty]
        protected string _commonLevel = string.Empty;

        [ObservableProperty]
        protected IEnumerable<ProductLevel> _availableLevels = new List<ProductLevel>();

        #endregion

        /// <summary>
        /// Null when the product has no minor upgrades, so bindings must tolerate a missing value.
        /// </summary>
        [ObservableProperty] private ProductModel _latestMinorUpgrade;
    }
}
