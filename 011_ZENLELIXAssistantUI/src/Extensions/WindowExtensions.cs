/*
 * Brings a window to the foreground, first showing it if hidden and restoring it if minimized.
 */
using System.Windows;

namespace ZENLELIX.Assistant.UI.Extensions;

internal static class WindowExtensions
{
    public static void BringToFront(this Window window)
    {
        if (!window.IsVisible)
        {
            window.Show();
        }

        if (window.WindowState == WindowState.Minimized)
        {
            window.WindowState = WindowState.Normal;
        }

        window.Activate();
        // Switching Topmost on and then off raises the window above others without leaving it
        // always on top.
        window.Topmost = true;
        window.Topmost = false;
        window.Focus();
    }
}
