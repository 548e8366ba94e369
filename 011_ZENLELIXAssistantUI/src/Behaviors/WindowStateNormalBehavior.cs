/*
 * When the attached window raises Initialized, calls the BringToFront extension on it. The handler
 * is subscribed on attach and removed on detach.
 */
using ZENLELIX.Assistant.UI.Extensions;
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace ZENLELIX.Assistant.UI.Behaviors;

internal class WindowStateNormalBehavior : Behavior<Window>
{
    protected override void OnAttached()
    => AssociatedObject.Initialized += AssociatedObject_Initialized;

    private void AssociatedObject_Initialized(object? sender, EventArgs e)
    {
        if (AssociatedObject is Window window)
        {
            window.BringToFront();
        }
    }

    protected override void OnDetaching()
    => AssociatedObject.Initialized -= AssociatedObject_Initialized;
}
