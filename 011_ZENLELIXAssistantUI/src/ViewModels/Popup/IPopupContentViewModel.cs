/*
 * Popup content view models receive typed input and a TaskCompletionSource through which they hand
 * back typed output.
 */
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.UI.ViewModels.Popup
{
    public interface IPopupContentViewModel<TInput, TOutput>
        where TInput : IPopupContentInput
        where TOutput : IPopupContentOutput
    {
        void Initialize(TInput parameters, TaskCompletionSource<TOutput> taskCompletionSource);
    }
}
