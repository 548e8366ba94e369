namespace ZENLELIX.Assistant.UI.Views.Popup;

using Microsoft.Extensions.DependencyInjection;
using ViewModels.Popup;

/// <summary>
///     Interaction logic for PopupView.xaml
/// </summary>
public partial class PopupView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="PopupView" /> class.
    /// </summary>
    public PopupView()
    {
        // PopupViewModel is registered as a singleton, so every PopupView shares one view model
        // and its state. It is assigned before InitializeComponent so the first binding pass sees
        // it.
        DataContext = App.Current.Services.GetService<PopupViewModel>();
        InitializeComponent();
    }
}
