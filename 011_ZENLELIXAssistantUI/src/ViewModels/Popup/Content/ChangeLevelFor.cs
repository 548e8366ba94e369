/*
 * Whether a level change applies to the user alone or is common.
 */
namespace ZENLELIX.Assistant.UI.ViewModels.Popup.Content
{
    public enum ChangeLevelFor
    {
        User,
        Common
    }
}
