/*
 * States of an installed product across uninstalling, launching and updating, each with its
 * failure state. It also covers installed, removed, blocked and custom URI startup states.
 */
namespace ZENLELIX.Assistant.UI.States.Product
{
    public enum InstalledProductState
    {
        Installed,
        Uninstalling,
        FailedToUninstall,
        Uninstalled,
        Removed,
        FailedToLaunch,
        Launching,
        Updating,
        FailedToUpdate,
        Updated,
        Blocked,
        StaredUpWithCustomUriParameters
    }
}
