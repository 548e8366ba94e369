/*
 * Handles the installer's ProcessStartedNotification arriving over IPC by publishing the
 * assistant's ProcessStarted message. The product id, product name and major version are carried
 * over, together with the connection id of the sending installer.
 */
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.Installer.Communication.Subscribers;

internal class ProcessStartedNotificationSubscriber : IIpcSubscriber<ZENLELIX.Installer.Messages.ProcessStartedNotification>
{
    private readonly IPublisher<ProcessStarted> m_installationStartedPublisher;

    public ProcessStartedNotificationSubscriber(IPublisher<ProcessStarted> _installationStartedPublisher)
    {
        m_installationStartedPublisher = _installationStartedPublisher;
    }
    public async Task OnMessageReceivedAsync(ZENLELIX.Installer.Messages.ProcessStartedNotification message, string connectionId)
    {
        // The connection id comes first and is the only field that does not come from the
        // notification itself.
        await m_installationStartedPublisher.PublishAsync(new ProcessStarted(connectionId, message.ProductId, message.ProductName, message.MajorVersion));
    }
}
