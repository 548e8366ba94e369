/*
 * Says which feed entry supplied the upgrade; None means nothing newer.
 */
namespace ZENLELIX.Assistant.AutoUpgrade.Entities;

public enum PackageType
{
    None,
    Release,
    Prerelease,
    DevelopmentRelease
}
