/*
 * Code-behind for a product card UserControl whose content comes only through dependency
 * properties. These cover product values, separate source values for license and level, and free
 * slots for extra header content, buttons and footer. Every property is typed object, so callers
 * can pass a string or an arbitrary element. Only ImageUrl carries metadata: it defaults to an
 * empty string and is flagged AffectsRender, so a new value triggers a re-render. The class has no
 * logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Assistant.UI.Controls;

public partial class ProductCard : UserControl
{
    /// <summary>
    /// These registrations give no metadata, so each property defaults to null and has no change
    /// callback.
    /// </summary>
    public static readonly DependencyProperty FooterContentProperty = DependencyProperty.Register(nameof(FooterContent), typeof(object), typeof(ProductCard));
    public static readonly DependencyProperty ButtonsContentProperty = DependencyProperty.Register(nameof(ButtonsContent), typeof(object), typeof(ProductCard));
    public static readonly DependencyProperty ProductNameProperty = DependencyProperty.Register(nameof(ProductName), typeof(object), typeof(ProductCard));
    public static readonly DependencyProperty ProductVersionProperty = DependencyProperty.Register(nameof(ProductVersion), typeof(object), typeof(ProductCard));
    public static readonly DependencyProperty ExtraHeaderContentProperty = DependencyProperty.Register(nameof(ExtraHeaderContent), typeof(object), typeof(ProductCard));
    /// <summary>
    /// License and level each have a value property and a separate Source property. They are
    /// independent dependency properties, and nothing here keeps the two consistent.
    /// </summary>
    public static readonly DependencyProperty ProductLicenseProperty = DependencyProperty.Register(nameof(ProductLicense), typeof(object), typeof(ProductCard));
    public static readonly DependencyProperty ProductLicenseSourceProperty = DependencyProperty.Register(nameof(ProductLicenseSource), typeof(object), typeof(ProductCard));
    public static readonly DependencyProperty ProductLevelProperty = DependencyProperty.Register(nameof(ProductLevel), typeof(object), typeof(ProductCard));
    public static readonly DependencyProperty ProductLevelSourceProperty = DependencyProperty.Register(nameof(ProductLevelSource), typeof(object), typeof(ProductCard));
    /// <summary>
    /// Typed object despite its name, so a string, Uri or ImageSource all pass registration. Until
    /// a value is set, a binding reads the empty-string default.
    /// </summary>
    public static readonly DependencyProperty ImageUrlProperty = DependencyProperty.Register(nameof(ImageUrl), typeof(object), typeof(ProductCard), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    public object? FooterContent
    {
        get => GetValue(FooterContentProperty);
        set => SetValue(FooterContentProperty, value);
    }

    public object? ButtonsContent
    {
        get => GetValue(ButtonsContentProperty);
        set => SetValue(ButtonsContentProperty, value);
    }

    public object? ProductName
    {
        get => GetValue(ProductNameProperty);
        set => SetValue(ProductNameProperty, value);
    }

    public object? ProductVersion
    {
        get => GetValue(ProductVersionProperty);
        set => SetValue(ProductVersionProperty, value);
    }

    public object? ExtraHeaderContent
    {
        get => GetValue(ExtraHeaderContentProperty);
        set => SetValue(ExtraHeaderContentProperty, value);
    }

    public object? ProductLicense
    {
        get => GetValue(ProductLicenseProperty);
        set => SetValue(ProductLicenseProperty, value);
    }

    public object? ProductLicenseSource
    {
        get => GetValue(ProductLicenseSourceProperty);
        set => SetValue(ProductLicenseSourceProperty, value);
    }

    public object? ProductLevel
    {
        get => GetValue(ProductLevelProperty);
        set => SetValue(ProductLevelProperty, value);
    }

    public object? ProductLevelSource
    {
        get => GetValue(ProductLevelSourceProperty);
        set => SetValue(ProductLevelSourceProperty, value);
    }

    public object? ImageUrl
    {
        get => GetValue(ImageUrlProperty);
        set => SetValue(ImageUrlProperty, value);
    }

    /// <summary>
    /// InitializeComponent loads the card's XAML.
    /// </summary>
    public ProductCard() => InitializeComponent();
}
