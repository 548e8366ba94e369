/*
 * Top-level application states; Authentication is the default value, zero.
 */
namespace ZENLELIX.Assistant.UI.States.Application
{
    public enum ApplicationState
    {
        Authentication,
        AutoUpgrade,
        ProxySettingsEditing,
        SettingsEditing,
        Running
    }
}
