using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ZENLELIX.Assistant.UI.Services;

/// <summary>
/// Used by a second launch of the app to pass its startup arguments to the instance that is already
/// running.
/// </summary>
internal interface IAnotherInstancePipeClient
{
    /// <summary>
    /// Notify master instance About current startup
    /// </summary>
    Task NotifyStartupAsync(StartupEventArgs e, CancellationToken ct = default);
}
