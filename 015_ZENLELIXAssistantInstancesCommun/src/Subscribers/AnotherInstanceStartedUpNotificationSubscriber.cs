/*
 * Relays an IPC notification that another instance started up as an in-process
 * AnotherInstanceStartedUp message through the injected publisher.
 */
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.Instances.Communication.Subscribers;

internal class AnotherInstanceStartedUpNotificationSubscriber(IPublisher<AnotherInstanceStartedUp> publisher) : IIpcSubscriber<AnotherInstanceStartedUpNotification>
{
    public async Task OnMessageReceivedAsync(AnotherInstanceStartedUpNotification message, string connectionId)
    {
        // Nothing from the notification or the connection id is carried over; only the fact that
        // it arrived is signalled.
        await publisher.PublishAsync(new AnotherInstanceStartedUp());
    }
}
