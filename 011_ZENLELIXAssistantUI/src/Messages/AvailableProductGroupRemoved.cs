/*
 * A message carrying the product name and major version of an available product group that has
 * been removed.
 */
namespace ZENLELIX.Assistant.UI.Messages
{
    public class AvailableProductGroupRemoved
    {
        public AvailableProductGroupRemoved(string productName, string majorVersion)
        {
            ProductName = productName;
            MajorVersion = majorVersion;
        }
        
        public string ProductName { get; }

        public string MajorVersion { get; }
    }
}
