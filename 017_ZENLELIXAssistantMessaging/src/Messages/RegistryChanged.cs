/*
 * Immutable message pairing a Product entity with a caller-supplied flag saying whether it is
 * installed.
 */
using ZENLELIX.Assistant.Entities;

namespace ZENLELIX.Assistant.Messaging.Messages;

public class RegistryChanged
{
    public RegistryChanged(Product product, bool isInstalled)
    {
        Product = product;
        IsInstalled = isInstalled;
    }

    public Product Product { get; }
    public bool IsInstalled { get; }
}
