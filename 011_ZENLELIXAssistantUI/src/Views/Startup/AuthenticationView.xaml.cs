namespace ZENLELIX.Assistant.UI.Views.Startup
{
    public partial class AuthenticationView
    {
        /// <summary>Initializes a new instance of the <see cref="AuthenticationView" /> class.</summary>
        public AuthenticationView()
        {
            // Builds the view from its XAML. The DataContext comes from whatever hosts the view.
            InitializeComponent();
        }
    }
}
