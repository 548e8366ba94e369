/*
 * States of an available product, from install through launch, plus blocked, failure and custom
 * URI startup states.
 */
namespace ZENLELIX.Assistant.UI.States.Product
{
    public enum AvailableProductState
    {
        StartedUpWithCustomUriParameters,
        Available,
        Installing,
        FailedToInstall,
        Installed,
        FailedToLaunch,
        Launching,
        Blocked
    }
}
