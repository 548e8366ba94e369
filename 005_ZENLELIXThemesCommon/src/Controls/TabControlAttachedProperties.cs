/*
 * Registers an attached ExtraContent property of any type, offered in the designer for tab
 * controls, so a style or template can show additional content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZENLELIX.Themes.Common.Controls;

public static class TabControlAttachedProperties
{
    /// <summary>
    /// Inherits passes the value down to elements inside the tab control unless they set their own.
    /// The default is null.
    /// </summary>
    public static readonly DependencyProperty ExtraContentProperty =
        DependencyProperty.RegisterAttached("ExtraContent", typeof(object), typeof(TabControlAttachedProperties),
            new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

    [AttachedPropertyBrowsableForType(typeof(TabControl))]
    public static object GetExtraContent(DependencyObject obj)
    {
        return obj.GetValue(ExtraContentProperty);
    }

    [AttachedPropertyBrowsableForType(typeof(TabControl))]
    public static void SetExtraContent(DependencyObject obj, object value)
    {
        obj.SetValue(ExtraContentProperty, value);
    }
}
