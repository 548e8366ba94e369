/*
 * A control that shows a Text caption and does not react to presses.
 */
using System.Windows;
using System.Windows.Input;

namespace ZENLELIX.Themes.Common.Controls;

public class DropDownButtonItemHeader : System.Windows.Controls.Control
{
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(DropDownButtonItemHeader));

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
    
    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        // Marking the press handled stops it from bubbling to the popup or to any element further
        // up.
        e.Handled = true;
    }
}
