/*
 * Names the two theme variants; Light is the default value, zero.
 */
namespace ZENLELIX.Assistant.UI.Models
{
    public enum ThemeType
    {
        Light,
        Dark
    }
}
