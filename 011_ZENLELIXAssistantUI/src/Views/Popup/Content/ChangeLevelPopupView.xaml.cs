namespace ZENLELIX.Assistant.UI.Views.Popup.Content
{
    /// <summary>
    /// Interaction logic for ChangeLevelPopupView.xaml
    /// </summary>
    public partial class ChangeLevelPopupView
    {
        public ChangeLevelPopupView()
        {
            // Builds the popup content from its XAML. The DataContext is supplied by the popup
            // host.
            InitializeComponent();
        }
    }
}
