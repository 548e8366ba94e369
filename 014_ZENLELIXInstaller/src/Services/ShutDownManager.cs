/*
 * Ends the installer process and reports operations that were cut off. A planned stop sets a flag
 * and then asks the host to stop. On process exit, a handler checks that flag against the shared
 * state manager. If the exit was unplanned while an install or uninstall was running, it publishes
 * a ProcessFailedNotification for the current product, then disposes the IPC client and stops
 * telemetry.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Installer.Enums;
using ZENLELIX.Installer.Messages;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Services;

internal class ShutDownManager : IShutDownManager
{
    private readonly IHostApplicationLifetime _hostApplicationLifetime;
    private readonly IIpcClientPublisher<ProcessFailedNotification> _installationFailedNotification;
    private readonly ILogger<ShutDownManager> _logger;
    private readonly IStateManager _stateManager;
    private readonly IIpcClient _ipcClient;
    private readonly ITelemetryEngine _telemetryEngine;
    /// <summary>
    /// Written only by ShutdownPlanned and read only by the exit handler.
    /// </summary>
    private bool _isPlannedShutDown;

    public ShutDownManager(
        IHostApplicationLifetime hostApplicationLifetime,
        IIpcClientPublisher<ProcessFailedNotification> installationFailedNotification,
        ILogger<ShutDownManager> logger,
        IStateManager stateManager,
        IIpcClient ipcClient,
        ITelemetryEngine telemetryEngine)
    {
        _hostApplicationLifetime = hostApplicationLifetime;
        _installationFailedNotification = installationFailedNotification;
        _stateManager = stateManager;
        _logger = logger;
        _ipcClient = ipcClient;
        _telemetryEngine = telemetryEngine;

        // ProcessExit handlers run synchronously, so each async call is blocked on with
        // GetAwaiter().GetResult().
        AppDomain.CurrentDomain.ProcessExit += (sender, eventArgs) => {
            _logger.LogInformation($"Appplication stopping: Planned: {_isPlannedShutDown}");
            // The failure notice is sent before the IPC client is disposed on the next step, while
            // the channel can still deliver it.
            if (!_isPlannedShutDown && _stateManager.ProcessType != ProcessType.Idle)
            {
                _installationFailedNotification.PublishAsync(new ProcessFailedNotification(_stateManager.ProductId, _stateManager.ProductName, _stateManager.MajorVersion))
                    .GetAwaiter().GetResult();
            }
            _ipcClient.DisposeAsync().GetAwaiter().GetResult();
            _telemetryEngine.Stop();
            // Holds the exit handler for five seconds before the process ends.
            Thread.Sleep(5000);
        };
    }

    public void ShutdownPlanned()
    {
        _logger.LogInformation("Executing planned application stop");

        // The flag is set before StopApplication so the exit handler sees a planned stop and
        // publishes no failure.
        _isPlannedShutDown = true;

        _hostApplicationLifetime.StopApplication();
    }
}
