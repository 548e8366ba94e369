/*
 * Immutable message carrying one ProductsOwner value, set only through the constructor.
 */
using ZENLELIX.Assistant.Entities;

namespace ZENLELIX.Assistant.Messaging.Messages;

public class ProductsOwnerChanged
{
    public ProductsOwnerChanged(ProductsOwner productsOwner)
    {
        ProductsOwner = productsOwner;
    }

    public ProductsOwner ProductsOwner { get; }
}
