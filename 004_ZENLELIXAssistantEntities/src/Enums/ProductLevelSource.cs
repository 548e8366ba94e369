/*
 * Tells where a product's level came from; Product starts each at None.
 */
namespace ZENLELIX.Assistant.Entities.Enums
{
    public enum ProductLevelSource
    {
        None,
        User,
        System
    }
}
