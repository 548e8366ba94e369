/*
 * Code-behind for the license-mode popup view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Views.Popup.Content;

public partial class ChangeLicenseModePopupView : UserControl
{
    public ChangeLicenseModePopupView()
    {
        InitializeComponent();
    }
}
