/*
 * Runs one uninstallation on request. It records Uninstalling state, announces the start, runs the
 * uninstall, reports completed or failed from its result, then clears the state and stops the
 * process.
 */
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Enums;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services;
using ZENLELIX.Installer.Services.Installation;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Subscribers;

internal class StartUninstallationNotificationSubscriber(
    IProductInstallerService _productInstallerService,
    ILogger<StartUninstallationNotification> _logger,
    IIpcClientPublisher<ProcessCompletedNotification> _uninstallationCompletedPublisher,
    IIpcClientPublisher<ProcessFailedNotification> _uninstallationFailedNotification,
    IIpcClientPublisher<ProcessStartedNotification> _uninstallationStartedNotification,
    IShutDownManager _shutDownManager,
    IStateManager _stateManager) : IIpcSubscriber<StartUninstallationNotification>
{
    public async Task OnMessageReceivedAsync(StartUninstallationNotification message, string connectionId)
    {
        _logger.LogInformation($"Starting usnistallation, connectionId {connectionId}, ({message.ProductId}, {message.ProductName}, v{message.MajorVersion})");

        // Uninstalling is set before anything is published, so an unplanned exit from here on
        // makes the exit handler report failure for this product.
        _stateManager.SetState(ProcessType.Uninstalling, message.ProductId, message.ProductName, message.MajorVersion);

        await _uninstallationStartedNotification.PublishAsync(new(message.ProductId, message.ProductName, message.MajorVersion));
                
        // Unlike InstallAsync, this call also gets the product name and major version, along with
        // the download URI and known content length.
        var result = await _productInstallerService.UninstallAsync(connectionId, message.DownloadUri, message.ProductName, message.MajorVersion, message.KnownContentLength);
        if (result.IsSuccess)
        {
            await _uninstallationCompletedPublisher.PublishAsync(new(message.ProductId, message.ProductName, message.MajorVersion));
        }
        else
        {
            await _uninstallationFailedNotification.PublishAsync(new(message.ProductId, message.ProductName, message.MajorVersion));
        }

		// Resetting to Idle before the planned shutdown keeps the exit handler from sending a
		// failure notice after this handler has already reported the outcome.
		_stateManager.ResetState();
		_shutDownManager.ShutdownPlanned();
	}
}
