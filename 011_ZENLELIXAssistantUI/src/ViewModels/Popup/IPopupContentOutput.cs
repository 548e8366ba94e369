namespace ZENLELIX.Assistant.UI.ViewModels.Popup
{
    /// <summary>
    /// Marks the result a popup content view model completes with; see
    /// <see cref="IPopupContentViewModel{TInput, TOutput}"/>. It declares no members.
    /// </summary>
    public interface IPopupContentOutput
    {
    }
}
