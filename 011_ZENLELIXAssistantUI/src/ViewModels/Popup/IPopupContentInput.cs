namespace ZENLELIX.Assistant.UI.ViewModels.Popup
{
    /// <summary>
    /// Marks the input a popup content view model is initialized with; see
    /// <see cref="IPopupContentViewModel{TInput, TOutput}"/>. It declares no members.
    /// </summary>
    public interface IPopupContentInput
    {
    }
}
