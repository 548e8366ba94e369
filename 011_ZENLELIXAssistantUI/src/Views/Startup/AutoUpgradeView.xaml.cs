namespace ZENLELIX.Assistant.UI.Views.Startup
{
    /// <summary>
    /// Interaction logic for AutoUpgradeView.xaml
    /// </summary>
    public partial class AutoUpgradeView
    {
        /// <summary>Initializes a new instance of the <see cref="AutoUpgradeView" /> class.</summary>
        public AutoUpgradeView()
        {
            // Builds the startup auto-upgrade view from its XAML. The DataContext is supplied by
            // the host.
            InitializeComponent();
        }
    }
}
