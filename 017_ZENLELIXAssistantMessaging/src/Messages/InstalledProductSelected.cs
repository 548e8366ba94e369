/*
 * Same shape as the available-product message, but a separate type.
 */
namespace ZENLELIX.Assistant.Messaging.Messages;

public class InstalledProductSelected
{
    public string ProductId { get; }

    public InstalledProductSelected(string productId)
    {
        ProductId = productId;
    }
}
