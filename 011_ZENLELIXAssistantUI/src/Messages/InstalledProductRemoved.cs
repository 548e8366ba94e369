/*
 * A message carrying the id of an installed product that has been removed.
 */
namespace ZENLELIX.Assistant.UI.Messages
{
    public class InstalledProductRemoved
    {
        public InstalledProductRemoved(string productId)
        {
            ProductId = productId;
        }
        
        public string ProductId { get; }
    }
}
