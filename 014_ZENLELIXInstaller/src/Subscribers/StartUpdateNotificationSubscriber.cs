/*
 * Handles an update as an installation followed by two optional file writes: the common level and
 * the common license type. It records Installing state, announces the start, installs, then tries
 * each write. It reports completed or failed from the install result alone. A skipped or failed
 * write only logs a warning. Like the other start handlers, it resets the state and requests a
 * planned shutdown at the end.
 */
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.Utilities.Licensing;
using ZENLELIX.Installer.Enums;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services;
using ZENLELIX.Installer.Services.Installation;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Subscribers;

internal class StartUpdateNotificationSubscriber(
IProductInstallerService productInstallerService,
ILogger<StartUpdateNotificationSubscriber> logger,
IIpcClientPublisher<ProcessStartedNotification> installationStartedNotification,
IIpcClientPublisher<ProcessCompletedNotification> installationCompletedPublisher,
IIpcClientPublisher<ProcessFailedNotification> installationFailedNotification,
IShutDownManager shutDownManager,
IStateManager stateManager,
IProductLevelSetterService productLevelSetterService,
IProductLicenseSetterService productLicenseSetterService) : IIpcSubscriber<StartUpdateNotification>
{
    public async Task OnMessageReceivedAsync(StartUpdateNotification message, string connectionId)
    {
        logger.LogInformation($"Starting isntallation, connectionId {connectionId},  ({message.ProductId}, {message.ProductName}, v{message.MajorVersion}) ");

        // An update is recorded as Installing, so status requests and the exit handler treat it
        // like an installation.
        stateManager.SetState(ProcessType.Installing, message.ProductId, message.ProductName, message.MajorVersion);

        // Notify Assistant
        await installationStartedNotification.PublishAsync(new ProcessStartedNotification(message.ProductId, message.ProductName, message.MajorVersion));

        // Installing ...
        var installationResult = await productInstallerService.InstallAsync(connectionId, message.DownloadUri, message.KnownContentLength);

        // The write is attempted only when both level and path are non-null, and && stops before
        // the call otherwise. It runs even after a failed install. For example, a level with a
        // null path skips the write and logs the warning with an empty path.
        if (message.CommonLevel != null && message.CommonLevelFilePath != null
            && (await productLevelSetterService.WriteProductLevelAsync(message.CommonLevelFilePath, message.CommonLevel)).IsSuccess)
        {
            logger.LogInformation($"Product common level set. product {message.ProductName}{message.MajorVersion}, level: {message.CommonLevel}, path: {message.CommonLevelFilePath}");
        }
        else
        {
            logger.LogWarning($"Product common level NOT set. product {message.ProductName}{message.MajorVersion}, level: {message.CommonLevel}, path: {message.CommonLevelFilePath}");
        }

        // Same rule as the level write: both license type and path must be non-null for the write
        // to run, and its result affects only the log line.
        if (message.CommonLicenseType != null && message.CommonLicenseTypeFilePath != null
            && (await productLicenseSetterService.WriteProductLicenseAsync(message.CommonLicenseTypeFilePath, message.CommonLicenseType)).IsSuccess)
        {
            logger.LogInformation($"Product common license type set. product {message.ProductName}{message.MajorVersion}, license {message.CommonLicenseType}, path: {message.CommonLicenseTypeFilePath}");
        }
        else
        {
            logger.LogWarning($"Product common license type NOT set. product {message.ProductName}{message.MajorVersion}, license {message.CommonLicenseType}, path: {message.CommonLicenseTypeFilePath}");
        }

        // The outcome uses the install result captured before the writes, so a failed level or
        // license write never turns a successful install into a failure.
        if (installationResult.IsSuccess)
        {
            await installationCompletedPublisher.PublishAsync(new ProcessCompletedNotification(message.ProductId, message.ProductName, message.MajorVersion));
        }
        else
        {
            await installationFailedNotification.PublishAsync(new ProcessFailedNotification(message.ProductId, message.ProductName, message.MajorVersion));
        }  

		// As in the other start handlers, the state becomes Idle before the planned shutdown, so
		// the exit handler adds no failure notice.
		stateManager.ResetState();
		shutDownManager.ShutdownPlanned();
    }
}
