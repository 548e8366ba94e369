/*
 * Relays an IPC notification that another instance started with custom URI parameters as an
 * in-process message, sent through the injected publisher.
 */
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.Instances.Communication.Subscribers;

internal class AnotherInstanceStartedUpWithCustomUriParametersNotificationSubscriber(IPublisher<AnotherInstanceStartedUpWithCustomUriParameters> publisher) : IIpcSubscriber<AnotherInstanceStartedUpWithCustomUriParametersNotification>
{
    public async Task OnMessageReceivedAsync(AnotherInstanceStartedUpWithCustomUriParametersNotification message, string connectionId)
    {
        // Only ProductName and ProductVersion are copied into the new message; the connection id
        // is not used.
        await publisher.PublishAsync(new AnotherInstanceStartedUpWithCustomUriParameters(message.ProductName, message.ProductVersion));
    }
}
