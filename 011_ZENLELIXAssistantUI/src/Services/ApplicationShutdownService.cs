/*
 * Ends the running WPF application through its current Application object.
 */
using System.Windows;

namespace ZENLELIX.Assistant.UI.Services;

internal class ApplicationShutdownService : IApplicationShutdownService
{
    public void Shutdown() => 
        Application.Current.Shutdown();
}
