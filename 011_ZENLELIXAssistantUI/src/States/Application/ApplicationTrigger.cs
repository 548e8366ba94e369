/*
 * Trigger values for the top-level application states: login and logout, upgrade events, and
 * opening or closing the settings and proxy settings.
 */
namespace ZENLELIX.Assistant.UI.States.Application
{
    public enum ApplicationTrigger
    {
        UserLoggedIn,
        UserLoggedOut,
        AutoUpgradeCompleted,
        ProxySettingsOpened,
        ProxySettingsClosed,
        SettingsOpened,
        SettingsClosed,
        UpgradeRequired
    }
}
