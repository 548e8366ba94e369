/*
 * Immutable message carrying one product identifier, fixed by the constructor.
 */
namespace ZENLELIX.Assistant.Messaging.Messages;

public class AvailableProductSelected
{
    public string ProductId { get; }

    public AvailableProductSelected(string productId)
    {
        ProductId = productId;
    }
}
