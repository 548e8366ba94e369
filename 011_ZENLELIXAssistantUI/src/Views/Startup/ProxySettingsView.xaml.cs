namespace ZENLELIX.Assistant.UI.Views.Startup
{
    /// <summary>
    /// Interaction logic for ProxySettingsView.xaml
    /// </summary>
    public partial class ProxySettingsView
    {
        /// <summary>Initializes a new instance of the <see cref="ProxySettingsView" /> class.</summary>
        public ProxySettingsView()
        {
            // Builds the proxy settings view from its XAML. The DataContext is supplied by the
            // hosting content.
            InitializeComponent();
        }
    }
}
