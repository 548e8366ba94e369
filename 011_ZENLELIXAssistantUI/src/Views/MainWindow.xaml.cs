/*
 * Main window code-behind whose data context comes from the application's service provider.
 */
namespace ZENLELIX.Assistant.UI.Views;

using Microsoft.Extensions.DependencyInjection;
using ViewModels;

public partial class MainWindow
{
    public MainWindow()
    {
        // Resolved before InitializeComponent; MainWindowViewModel is registered transient, so
        // each window gets its own instance.
        DataContext = App.Current.Services.GetService<MainWindowViewModel>();

        InitializeComponent();
    }
}
