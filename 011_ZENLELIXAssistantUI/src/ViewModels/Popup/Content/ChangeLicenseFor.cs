/*
 * Whether a license change applies to the user alone or is common.
 */
namespace ZENLELIX.Assistant.UI.ViewModels.Popup.Content
{
    public enum ChangeLicenseFor
    {
        User,
        Common
    }
}
