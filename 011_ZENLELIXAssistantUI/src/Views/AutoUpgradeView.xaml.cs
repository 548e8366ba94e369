namespace ZENLELIX.Assistant.UI.Views;

/// <summary>
/// Interaction logic for AutoUpgradeView.xaml
/// </summary>
public partial class AutoUpgradeView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AutoUpgradeView"/> class.
    /// </summary>
    public AutoUpgradeView()
    {
        // Loads the compiled XAML for this view and builds its element tree.
        InitializeComponent();
    }
}
