namespace ZENLELIX.Assistant.UI.Views.Product;

using System.Windows;

/// <summary>
/// Interaction logic for InstalledProductView.xaml
/// </summary>
public partial class InstalledProductView
{
    /// <summary>Initializes a new instance of the <see cref="InstalledProductView" /> class.</summary>
    public InstalledProductView()
    {
        // The XAML is loaded before the handler is attached, so the handler fires only for later
        // DataContext assignments, including the first one the parent makes.
        InitializeComponent();

        DataContextChanged += ZenlelixInstalledProductView_DataContextChanged;
    }

    private void ZenlelixInstalledProductView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        InstalledProductView view = (InstalledProductView)sender;
    }
}
