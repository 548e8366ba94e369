/*
 * Wraps an installation progress display in a user control with one dependency property that
 * accepts any object as the progress model; the control itself only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Controls
{
    public partial class InstallationProgress : UserControl
    {
        public InstallationProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed object, so a view model of any type can be bound without a type check.
        /// </summary>
        public static readonly DependencyProperty InstallationProgressModelProperty = DependencyProperty.Register(
            name: nameof(InstallationProgressModel), propertyType: typeof(object),
            ownerType: typeof(InstallationProgress));

        public object InstallationProgressModel
        {
            get => GetValue(InstallationProgressModelProperty);
            set => SetValue(InstallationProgressModelProperty, value);
        }
    }
}
