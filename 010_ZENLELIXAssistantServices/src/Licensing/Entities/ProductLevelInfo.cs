/*
 * Immutable result of a product level read: the level that applies, which file it came from, and
 * the raw user and common file values.
 */
using ZENLELIX.Assistant.Entities.Enums;


namespace ZENLELIX.Assistant.Services.Licensing.Entities;

public class ProductLevelInfo(
    string applicableLevel,
    ProductLevelSource applicableLevelSource,
    string userLevel,
    string commonLevel)
{
    public string ApplicableLevel { get; } = applicableLevel;
    public ProductLevelSource ApplicableLevelSource { get; } = applicableLevelSource;
    public string UserLevel { get; } = userLevel;
    public string CommonLevel { get; } = commonLevel;
}
