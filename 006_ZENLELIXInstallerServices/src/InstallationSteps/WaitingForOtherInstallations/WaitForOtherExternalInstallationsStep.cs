using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Installer.Services.InstallationSteps.WaitingForOtherInstallations;

/// <summary>
/// Represents a step that waits for other external installations to complete before proceeding.
/// </summary>
internal class WaitForOtherExternalInstallationsStep : IInstallationStep<WaitForOtherExternalInstallationsStepParameters>
{
    private IIpcClientPublisher<ProgressNotification> _progressNotifier;
    private ILogger<WaitForOtherExternalInstallationsStep> _logger;

    /// <summary>
    /// Interval between checks of the Windows Installer mutex while another install is running.
    /// </summary>
    private static TimeSpan POLL_INTERVAL = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Windows Installer holds this global mutex while any MSI transaction runs.
    /// </summary>
    private const string MSI_MUTEX = @"Global\_MSIExecute";

    /// <summary>
    /// Initializes a new instance of the <see cref="WaitForOtherExternalInstallationsStep"/> class.
    /// </summary>
    /// <param name="_progressNotifier">The progress notifier.</param>
    /// <param name="_logger">The logger.</param>
    public WaitForOtherExternalInstallationsStep(IIpcClientPublisher<ProgressNotification> _progressNotifier, ILogger<WaitForOtherExternalInstallationsStep> _logger)
    {
        this._progressNotifier = _progressNotifier;
        this._logger = _logger;
    }

    /// <inheritdoc/>
    public string Name => "Waiting for external installations to complete";


    /// <inheritdoc/>
    public async Task PerformAsync(WaitForOtherExternalInstallationsStepParameters parameters, string id, CancellationToken ct = default)
    {
        _logger.LogTrace(Name);

        await _progressNotifier.PublishAsync(new ProgressNotification(Name), ct);

        // Cancellation ends the wait quietly, and Task.Delay throws when cancelled mid-delay, so
        // the caller may go on or see an OperationCanceledException.
        while (!ct.IsCancellationRequested)
        {
            if (!IsMsiInstalling())
            {
                return;
            }

            await Task.Delay(POLL_INTERVAL, ct);
        }
    }

    /// <inheritdoc/>
    public Task Cancel()
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc/>
    public Task Rollback()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns true while another MSI transaction holds the Windows Installer mutex; the check only
    /// opens the mutex and never acquires it.
    /// </summary>
    private bool IsMsiInstalling()
    {
        try
        {
            // see:
            // - https://msdn.microsoft.com/en-us/library/aa367572(v=vs.85).aspx
            // - https://msdn.microsoft.com/en-us/library/cc185688(v=vs.85).aspx
            using (System.Threading.Mutex.OpenExisting(MSI_MUTEX))
            {
                _logger.LogTrace("MSI installation detected via _MSIExecute mutex");
                return true;
            }
        }
        catch (WaitHandleCannotBeOpenedException)
        {
            // this is the exception that is thrown if mutex is not open
            _logger.LogTrace("MSI installation not detected, handle cannot be opened");
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            // there is an MSI install in process, but we are not running as admin so we cannot access system-wide mutex
            _logger.LogTrace("MSI installation detected, but unauthorized access");
            return true;
        }
    }
}
