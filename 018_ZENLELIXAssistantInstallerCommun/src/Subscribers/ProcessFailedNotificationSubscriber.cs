/*
 * Handles the installer's ProcessFailedNotification arriving over IPC by publishing the
 * assistant's ProcessFailed message. The product id, product name and major version are copied
 * across, together with the connection id of the installer that reported the failure.
 */
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.Installer.Communication.Subscribers;

internal class ProcessFailedNotificationSubscriber : IIpcSubscriber<ZENLELIX.Installer.Messages.ProcessFailedNotification>
{
    private readonly IPublisher<ProcessFailed> m_installationFailedPublisher;

    public ProcessFailedNotificationSubscriber(IPublisher<ProcessFailed> _installationFailedPublisher)
    {
        m_installationFailedPublisher = _installationFailedPublisher;
    }
    
    public async Task OnMessageReceivedAsync(ZENLELIX.Installer.Messages.ProcessFailedNotification message, string connectionId)
    {
        // The connection id comes from the IPC layer rather than from the message, so the failure
        // is tied to the client that sent it.
        await m_installationFailedPublisher.PublishAsync(new ProcessFailed(connectionId, message.ProductId, message.ProductName, message.MajorVersion));
    }
}
