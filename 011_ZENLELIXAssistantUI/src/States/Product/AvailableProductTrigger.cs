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
        /// <summary>
        /// Several trigger names are spelled this way; they have to match exactly wherever they are
        /// used.
        /// </summary>
        StaredUpWithCustomUriParameters,
        ResetStaredUpWithCustomUriParameters
    }
}
