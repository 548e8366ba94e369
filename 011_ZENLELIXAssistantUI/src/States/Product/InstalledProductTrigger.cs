/*
 * Triggers for an installed product: starting and continuing uninstall or update, their outcomes,
 * launch and its outcome, removal, and blocking and unblocking. It also sets or resets the custom
 * URI startup flag.
 */
namespace ZENLELIX.Assistant.UI.States.Product
{
    public enum InstalledProductTrigger
    {
        Uninstall,
        ContinueUninstallation,
        UninstallationSuccessful,
        UninstallationFailed,
        Remove,
        Launch,
        LaunchFailed,
        Launched,
        Update,
        ContinueUpdate,
        UpdateFailed,
        UpdateSucessfull,
        Block,
        Unblock,
        StaredUpWithCustomUriParameters,
        ResetStaredUpWithCustomUriParameters
    }
}
