namespace ZENLELIX.Assistant.UI.Views;

/// <summary>
///     Interaction logic for ProductsView.xaml
/// </summary>
public partial class ProductsView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ProductsView" /> class.
    /// </summary>
    public ProductsView()
    {
        // Builds the view from its XAML. The view sets no view model itself, so the DataContext is
        // inherited.
        InitializeComponent();
    }
}
