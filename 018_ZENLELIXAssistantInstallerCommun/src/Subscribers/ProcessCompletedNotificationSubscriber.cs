/*
 * Handles the installer's ProcessCompletedNotification arriving over IPC by publishing the
 * assistant's ProcessCompleted message in its place. The product id, product name and major
 * version are copied across. The sender's connection id is added so that receivers can tell which
 * installer finished.
 */
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.Installer.Communication.Subscribers;

internal class ProcessCompletedNotificationSubscriber : IIpcSubscriber<ZENLELIX.Installer.Messages.ProcessCompletedNotification>
{
    private readonly IPublisher<ProcessCompleted> m_installationCompletedPublisher;

    public ProcessCompletedNotificationSubscriber(IPublisher<ProcessCompleted> _installationCompletedPublisher)
    {
        m_installationCompletedPublisher = _installationCompletedPublisher;
    }
    
    public async Task OnMessageReceivedAsync(ZENLELIX.Installer.Messages.ProcessCompletedNotification message, string connectionId)
    {
        // The connection id comes first and is the only value that is not taken from the incoming
        // notification.
        await m_installationCompletedPublisher.PublishAsync(new ProcessCompleted(connectionId, message.ProductId, message.ProductName, message.MajorVersion));
    }
}
