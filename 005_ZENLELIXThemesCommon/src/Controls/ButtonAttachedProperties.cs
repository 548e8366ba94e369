/*
 * Registers an attached Icon property holding a Geometry, offered in the designer for buttons.
 * Styles can read and set it through GetIcon and SetIcon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENLELIX.Themes.Common.Controls;

public static class ButtonAttachedProperties
{
    /// <summary>
    /// Inherits lets elements inside a marked element read the same Geometry unless they set their
    /// own, and AffectsRender redraws when it changes.
    /// </summary>
    public static readonly DependencyProperty IconProperty =
        DependencyProperty.RegisterAttached("Icon", typeof(Geometry), typeof(ButtonAttachedProperties),
            new FrameworkPropertyMetadata(default(Geometry), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    [AttachedPropertyBrowsableForType(typeof(Button))]
    public static Geometry GetIcon(DependencyObject obj)
    {
        return (Geometry)obj.GetValue(IconProperty);
    }

    [AttachedPropertyBrowsableForType(typeof(Button))]
    public static void SetIcon(DependencyObject obj, Geometry value)
    {
        obj.SetValue(IconProperty, value);
    }
}
