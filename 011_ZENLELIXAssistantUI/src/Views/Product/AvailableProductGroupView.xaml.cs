namespace ZENLELIX.Assistant.UI.Views.Product
{
    /// <summary>
    /// Interaction logic for AvailableProductGroupView.xaml
    /// </summary>
    public partial class AvailableProductGroupView
    {
        public AvailableProductGroupView()
        {
            // Builds the group view from its XAML. The DataContext is inherited from the
            // containing item.
            InitializeComponent();
        }
    }
}
