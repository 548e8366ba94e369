/*
 * Runs one installation on request. It records Installing state, announces the start, and installs
 * from the download URI with the known content length. It then reports completed or failed from
 * the result, clears the state and stops the process.
 */
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Enums;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services;
using ZENLELIX.Installer.Services.Installation;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Subscribers;

internal class StartInstallationNotificationSubscriber(
    IProductInstallerService _productInstallerService,
    ILogger<StartInstallationNotificationSubscriber> _logger,
    IIpcClientPublisher<ProcessStartedNotification> _installationStartedNotification,
    IIpcClientPublisher<ProcessCompletedNotification> _installationCompletedPublisher,
    IIpcClientPublisher<ProcessFailedNotification> _installationFailedNotification,
    IShutDownManager _shutDownManager,
    IStateManager _stateManager) : IIpcSubscriber<StartInstallationNotification>
{
    public async Task OnMessageReceivedAsync(StartInstallationNotification message, string connectionId)
    {
        _logger.LogInformation($"Starting isntallation, connectionId {connectionId},  ({message.ProductId}, {message.ProductName}, v{message.MajorVersion}, {message.KnownContentLength}bytes) ");

        // The state is set before the start notice, so a status request or an unplanned exit
        // during the install sees Installing and this product.
        _stateManager.SetState(ProcessType.Installing, message.ProductId, message.ProductName, message.MajorVersion);

        await _installationStartedNotification.PublishAsync(new(message.ProductId, message.ProductName, message.MajorVersion));

        var result = await _productInstallerService.InstallAsync(connectionId, message.DownloadUri, message.KnownContentLength);
        // Only IsSuccess picks the outcome; the failure notice carries just the product id, name
        // and major version.
        if (result.IsSuccess)
        {
            await _installationCompletedPublisher.PublishAsync(new(message.ProductId, message.ProductName, message.MajorVersion));
        }
        else
        {
            await _installationFailedNotification.PublishAsync(new(message.ProductId, message.ProductName, message.MajorVersion));
        }

		// Reset comes before ShutdownPlanned, so at exit the state is Idle and the flag is set,
		// and the exit handler sends no second failure. If InstallAsync throws, neither line runs
		// and the state stays Installing.
		_stateManager.ResetState();
		_shutDownManager.ShutdownPlanned();
    }
}
