/*
 * Hosts one popup at a time. ShowAsync shows the popup, hands the content view model a fresh
 * TaskCompletionSource through Initialize, awaits it, then hides the popup and returns the
 * content's output.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZENLELIX.Assistant.UI.ViewModels.Popup;

public partial class EmptyPopupContentOutput : IPopupContentOutput;

public partial class PopupViewModel : ObservableObject
{
    [ObservableProperty] private object? _popupContentViewModel;

    [ObservableProperty] private bool _isVisible;

    public async Task<TOutput> ShowAsync<TInput, TOutput>(IPopupContentViewModel<TInput, TOutput> popupViewModel,
        TInput input) where TInput : IPopupContentInput where TOutput : IPopupContentOutput
    {
        IsVisible = true;

        PopupContentViewModel = popupViewModel;

        var tcs = new TaskCompletionSource<TOutput>();

        popupViewModel.Initialize(input, tcs);

        // No cancellation token is passed, so this waits until the content completes the source.
        var result = await tcs.Task.WaitAsync(CancellationToken.None);

        IsVisible = false;

        return result;
    }
}
