/*
 * Code-behind for a UserControl exposing two bindable object slots, Header and PageContent.
 * Neither slot has a default value or a change callback, so both start as null.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Controls;

public partial class Page : UserControl
{
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(Page));
    public static readonly DependencyProperty PageContentProperty = DependencyProperty.Register(nameof(PageContent), typeof(object), typeof(Page));

    public object? Header
    {
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public object? PageContent
    {
        get => GetValue(PageContentProperty);
        set => SetValue(PageContentProperty, value);
    }

    /// <summary>
    /// InitializeComponent loads the control's XAML.
    /// </summary>
    public Page() => InitializeComponent();
}
