/*
 * Code-behind for a welcome UserControl with bindable Header and InfoText strings, an object
 * FooterContent slot and a ShowLogo flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Controls;

public partial class WelcomePage : UserControl
{
    public static readonly DependencyProperty FooterContentProperty = DependencyProperty.Register(nameof(FooterContent), typeof(object), typeof(WelcomePage));
    /// <summary>
    /// Registered as string, so SetValue with a non-string value throws ArgumentException.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty =
       DependencyProperty.Register(nameof(Header), typeof(string), typeof(WelcomePage));
    public static readonly DependencyProperty InfoTextProperty =
      DependencyProperty.Register(nameof(InfoText), typeof(string), typeof(WelcomePage));
    /// <summary>
    /// Defaults to true, so the flag stays on unless set to false. The getter's bool cast never
    /// meets null because the metadata supplies the default.
    /// </summary>
    public static readonly DependencyProperty ShowLogoProperty =
        DependencyProperty.Register(nameof(ShowLogo), typeof(bool), typeof(WelcomePage), new PropertyMetadata(true));

    public WelcomePage() => InitializeComponent();

    public object? FooterContent
    {
        get => GetValue(FooterContentProperty);
        set => SetValue(FooterContentProperty, value);
    }

    public string? Header
    {
        get => (string?)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    public string? InfoText
    {
        get => (string?)GetValue(InfoTextProperty);
        set => SetValue(InfoTextProperty, value);
    }

    public bool ShowLogo
    {
        get => (bool)GetValue(ShowLogoProperty);
        set => SetValue(ShowLogoProperty, value);
    }
}
