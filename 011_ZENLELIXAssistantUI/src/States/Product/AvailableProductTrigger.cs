/*
 * Triggers for an available product: install, continue and confirm installation, install and
 * launch outcomes, removal, blocking and unblocking, and setting or resetting the custom URI
 * startup flag.
 */
namespace ZENLELIX.Assistant.UI.States.Product
{
    public enum AvailableProductTrigger
    {
        Install,
        ContinueInstallation,
        InstallationSuccessful,
        InstallationFailed,
        Remove,
        Launch,
        LaunchFailed,
        LaunchSuccessful,
        Block,
        Unblock,
        ConfirmInstallation,
        StaredUpWithCustomUriParameters,
        ResetStaredUpWithCustomUriParameters
    }
}
