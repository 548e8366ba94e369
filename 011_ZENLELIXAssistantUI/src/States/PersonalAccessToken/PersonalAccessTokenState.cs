/*
 * Personal access token states: available, not available, being edited, or failed.
 */
namespace ZENLELIX.Assistant.UI.States.PersonalAccessToken
{
    public enum PersonalAccessTokenState
    {
        Available,
        NotAvailable,
        Editing,
        Failed
    }
}
