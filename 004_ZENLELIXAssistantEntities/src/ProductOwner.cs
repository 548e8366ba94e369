namespace ZENLELIX.Assistant.Entities
{
    /// <summary>
    /// Represents a user account used to download and install ZENLELIX products from the ZENLELIX website.
    /// </summary>
    public class ProductsOwner
    {
        #region Properties

        /// <summary>
        /// Gets the name of the contact person associated with the product owner.
        /// </summary>
        public string ContactName { get; init; } = string.Empty;

        /// <summary>
        /// Gets the company associated with the product owner.
        /// </summary>
        public string Company { get; init; } = string.Empty;

        /// <summary>
        /// Gets or sets the license parent associated with the product owner.
        /// </summary>
        public string LicenseParent { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the license customer associated with the product owner.
        /// </summary>
        public string LicenseCustomer { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the permissions available to the product owner.
        /// </summary>
        public ProductOwnerPermissions Permissions { get; set; } = new ProductOwnerPermissions();

        #endregion
    }

    /// <summary>
    /// Every permission defaults to false, so a new owner cannot download until CanDownload is
    /// granted.
    /// </summary>
    public class ProductOwnerPermissions
    {
        /// <summary>
        /// Starts false; downloads stay blocked unless it is set to true.
        /// </summary>
        public bool CanDownload { get; set; } = false;
    }
}
