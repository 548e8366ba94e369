/*
 * Answers a status request. When idle it sends nothing. Otherwise it re-announces the running
 * operation as a ProcessStartedNotification for the stored product, then asks the publishing
 * channel to republish its last message.
 */
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Enums;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services;

namespace ZENLELIX.Installer.Subscribers;

internal class GetStatusNotificationSubscriber(
    IIpcClientPublishingChannel _ipcClientPublishingChannel, 
    IIpcClientPublisher<ProcessStartedNotification> _processStartedPublisher,
    IStateManager _stateManager) : IIpcSubscriber<GetStatusNotification>
{
    public async Task OnMessageReceivedAsync(GetStatusNotification message, string connectionId)
    {
        if (_stateManager.ProcessType == ProcessType.Idle)
        {
            return;
        }

        await _processStartedPublisher.PublishAsync(new(_stateManager.ProductId, _stateManager.ProductName, _stateManager.MajorVersion));

        await _ipcClientPublishingChannel.RepublishLastMessage();
    }
}
