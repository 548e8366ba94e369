/*
 * A templated items control that shows a list of items in a popup. Its text, icon, open state and
 * toggle-button style are exposed as dependency properties. OnApplyTemplate finds the template's
 * toggle button and popup by part name, then hooks the popup's mouse-down so presses inside the
 * open list go no further. DropDownButtonItem closes the list by setting IsDropDownOpen to false
 * after it runs its command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace ZENLELIX.Themes.Common.Controls;

/// <summary>
/// Child elements written inside the control in XAML are added to Items.
/// </summary>
[ContentProperty(nameof(Items))]
public class DropDownButton : ItemsControl
{
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(
            nameof(Text),
            typeof(object),
            typeof(DropDownButton),
            new PropertyMetadata(null));

    /// <summary>
    /// Defaults to false. Nothing in this class reads it, so only the template or an item such as
    /// DropDownButtonItem connects it to the popup.
    /// </summary>
    public static readonly DependencyProperty IsDropDownOpenProperty =
        DependencyProperty.Register(
            nameof(IsDropDownOpen),
            typeof(bool),
            typeof(DropDownButton),
            new PropertyMetadata(false));

    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register(
            nameof(Icon),
            typeof(Geometry),
            typeof(DropDownButton),
            new PropertyMetadata(null));

    public static readonly DependencyProperty ToggleButtonStyleProperty = DependencyProperty.Register(
        nameof(ToggleButtonStyle), typeof(Style), typeof(DropDownButton),
        new PropertyMetadata(default(Style)));

    private ToggleButton _toggleButton;
    private Popup _popup;

    static DropDownButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton),
            new FrameworkPropertyMetadata(typeof(DropDownButton)));
    }

    public object Text
    {
        get => GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public bool IsDropDownOpen
    {
        get => (bool)GetValue(IsDropDownOpenProperty);
        set => SetValue(IsDropDownOpenProperty, value);
    }

    public Geometry Icon
    {
        get => (Geometry)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public Style ToggleButtonStyle
    {
        get => (Style)GetValue(ToggleButtonStyleProperty);
        set => SetValue(ToggleButtonStyleProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // The template must supply a Popup named PART_Popup. If that part is missing, _popup is
        // null and the subscription below throws. A part of another type throws on the cast.
        _toggleButton = (ToggleButton)GetTemplateChild("PART_ToggleButton");
        _popup = (Popup)GetTemplateChild("PART_Popup");

        _popup.MouseDown += _popup_MouseDown;
    }

    /// <summary>
    /// Marking every mouse-down that bubbles up to the popup as handled stops it from going on to
    /// the toggle button or the window. Controls inside the popup still receive it first, so a
    /// button there can be pressed; items act on mouse-up, which this does not block.
    /// </summary>
    private void _popup_MouseDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
    }
}
