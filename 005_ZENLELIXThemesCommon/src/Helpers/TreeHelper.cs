/*
 * Static helpers that walk up the logical or visual tree and return the nearest ancestor of the
 * requested type, or null when none exists. One variant also crosses from a popup's content back
 * to the element the popup is placed on.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ZENLELIX.Themes.Common.Helpers;

public class TreeHelper
{
    /// <summary>
    /// The search starts at the child's parent, so the child itself is never returned even when it
    /// is a T.
    /// </summary>
    public static T FindLogicalParent<T>(DependencyObject child) where T : DependencyObject
    {
        DependencyObject parentObject = child;

        while (parentObject != null)
        {
            parentObject = LogicalTreeHelper.GetParent(parentObject);

            var parent = parentObject as T;
            if (parent != null)
                return parent;
        }
        return null;
    }

    public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
    {
        DependencyObject parentObject = child;

        while (parentObject != null)
        {
            parentObject = VisualTreeHelper.GetParent(parentObject);

            var parent = parentObject as T;
            if (parent != null)
                return parent;
        }
        return null;
    }

    public static T FindVisualParentOutsidePopup<T>(DependencyObject child) where T : DependencyObject
    {
        DependencyObject parentObject = child;

        while (parentObject != null)
        {
            parentObject = VisualTreeHelper.GetParent(parentObject);

            // The popup root is matched by type name because that type is not public. Its logical
            // parent is the Popup. PlacementTarget is tested first because FindVisualParent starts
            // from the target's parent. Without a placement target the loop keeps walking and ends
            // with null.
            if (parentObject != null && parentObject.GetType().Name == "PopupRoot")
            {
                if (LogicalTreeHelper.GetParent(parentObject) is Popup popup)
                {
                    if (popup.PlacementTarget is T parent)
                        return parent;
                    else if (popup.PlacementTarget != null)
                        return FindVisualParent<T>(popup.PlacementTarget);
                }
            }
        }
        return null;
    }
}
