/*
 * Runs a caller-supplied delegate while holding the single slot of a named, system-wide semaphore,
 * so delegates passed by any process using the same name run one at a time. The step publishes its
 * progress name, blocks until the slot is free and awaits the delegate. It then releases the slot
 * in a finally block, whether the delegate completes or throws.
 */
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Messages;

namespace ZENLELIX.Installer.Services.InstallationSteps.WaitingForOtherInstallations;

/// <summary>
/// Represents a step that waits for other internal installations to complete before proceeding.
/// </summary>
internal class WaitForOtherInternalInstallationsStep : IInstallationStep<WaitForOtherInternalInstallationsStepParameters>
{
    private IIpcClientPublisher<ProgressNotification> _progressNotifier;
    private ILogger<WaitForOtherInternalInstallationsStep> _logger;

    /// <summary>
    /// The Global prefix places the name in the machine-wide namespace, so processes in different
    /// sessions share one semaphore. Creating it with a count of 1 of 1 makes it a single-slot
    /// lock.
    /// </summary>
    private const string SEMAPHORE_ID = @"Global\ProductInstallerService";

    /// <summary>
    /// Initializes a new instance of the <see cref="WaitForOtherInternalInstallationsStep"/> class.
    /// </summary>
    /// <param name="_progressNotifier">The progress notifier.</param>
    /// <param name="_logger">The logger.</param>
    public WaitForOtherInternalInstallationsStep(IIpcClientPublisher<ProgressNotification> _progressNotifier, ILogger<WaitForOtherInternalInstallationsStep> _logger)
    {
        this._progressNotifier = _progressNotifier;
        this._logger = _logger;
    }

    /// <inheritdoc/>
    public string Name => "Waiting for other installations to complete";

    /// <inheritdoc/>
    public async Task PerformAsync(WaitForOtherInternalInstallationsStepParameters parameters, string id, CancellationToken ct = default)
    {
        _logger.LogTrace(Name);

        await _progressNotifier.PublishAsync(new ProgressNotification(Name), ct);

        // A semaphore that represents all ZENLELIX installers in the system
#pragma warning disable IDE0063 // Use simple 'using' statement
        using (var semaphore = new Semaphore(1, 1, SEMAPHORE_ID))
#pragma warning restore IDE0063 // Use simple 'using' statement
        {
            try
            {
                _logger.LogInformation("Waititng for semaphore");
                // WaitOne blocks the calling thread until the slot is free.
                semaphore.WaitOne();
                _logger.LogInformation("Entering semaphore");
               
                await parameters.Execute();
            }
            finally
            {
                _logger.LogInformation("Releasing semaphore");
                // A Semaphore has no thread affinity, so releasing it works even though the await
                // above may have resumed on a different thread.
                semaphore.Release();
                _logger.LogInformation("Semaphore released");
            }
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
}
