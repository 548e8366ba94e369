namespace ZENLELIX.Assistant.UI.Views
{
    /// <summary>
    /// Interaction logic for PersonalAccessTokenView.xaml
    /// </summary>
    public partial class PersonalAccessTokenView
    {
        /// <summary>Initializes a new instance of the <see cref="PersonalAccessTokenView" /> class.</summary>
        public PersonalAccessTokenView()
        {
            // Builds the view from its XAML. The DataContext is not set here, so it comes from the
            // parent.
            InitializeComponent();
        }
    }
}
