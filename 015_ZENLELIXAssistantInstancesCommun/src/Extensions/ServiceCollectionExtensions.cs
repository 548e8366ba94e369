/*
 * Registers an IPC client configured by the caller's delegate, then pairs each of two subscriber
 * classes with the notification type it handles, so that notifications arriving over IPC reach
 * those subscribers.
 */
using ZENLELIX.Assistant.Instances.Communication.Subscribers;
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Core.InterProcessCommunication.Configuration;
using ZENLELIX.Core.InterProcessCommunication.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Assistant.Instances.Communication.Extensions;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Returns the same collection it was given, so further registrations can be chained after this
    /// call.
    /// </summary>
    public static IServiceCollection AddZenlelixAssistantInternalCommunicationClient(this IServiceCollection serviceCollection,
        Action<IpcClientConfiguration> configuration)
    {
        // Client
        serviceCollection.AddIpcClient(configuration);

        // Notification Subscribers
        serviceCollection.AddIpcSubscriber<AnotherInstanceStartedUpWithCustomUriParametersNotificationSubscriber,
            AnotherInstanceStartedUpWithCustomUriParametersNotification>();

        serviceCollection.AddIpcSubscriber<AnotherInstanceStartedUpNotificationSubscriber,
            AnotherInstanceStartedUpNotification>();

        return serviceCollection;
    }
}
