/*
 * Token triggers: remove, edit, cancel edit and save, plus lookup results and read, remove or save
 * failures.
 */
namespace ZENLELIX.Assistant.UI.States.PersonalAccessToken
{
    public enum PersonalAccessTokenTrigger
    {
        Remove,
        Edit,
        CancelEdit,
        Save,
        Found,
        NotFound,
        NotAvailable,
        ReadFailed,
        RemoveFailed,
        SaveFailed
    }
}
