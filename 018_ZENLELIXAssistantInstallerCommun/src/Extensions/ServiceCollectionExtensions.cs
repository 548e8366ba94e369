/*
 * Registers installer communication in a dependency injection container. It adds the IPC server
 * with the caller's configuration, then the installer starter, the open generic installer
 * publisher and the client discovery service, all as transient. It also adds one IPC subscriber
 * for each of four installer notification types. Those subscribers turn the notifications into the
 * assistant's own messages. The same collection is returned so calls can be chained.
 */
using ZENLELIX.Assistant.Installer.Communication.Interfaces;
using ZENLELIX.Assistant.Installer.Communication.Subscribers;
using ZENLELIX.Assistant.Installer.Communication.Utilities;
using ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Core.InterProcessCommunication.Configuration;
using ZENLELIX.Core.InterProcessCommunication.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Assistant.Installer.Communication.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddInstallerCommunication(this IServiceCollection serviceCollection, Action<IpcServerConfiguration> configuration)
    {
        // The configuration callback is passed unchanged to AddIpcServer and is not used anywhere
        // else here.
        serviceCollection.AddIpcServer(configuration);
        serviceCollection.AddTransient<IZenlelixInstallerStarter, ZenlelixInstallerStarter>();
        // Open generic registration so IZenlelixInstallerPublisher can be resolved for any message
        // type.
        serviceCollection.AddTransient(typeof(IZenlelixInstallerPublisher<>), typeof(ZenlelixInstallerPublisher<>));
        serviceCollection.AddTransient<IActiveClientDiscoveryService, ActiveClientDiscoveryService>();
        
        // Each call pairs a subscriber class with the notification type it handles. A notification
        // type with no line here gets no handler from this method.
        serviceCollection.AddIpcSubscriber<ProcessStartedNotificationSubscriber,ProcessStartedNotification>();
        serviceCollection.AddIpcSubscriber<ProcessFailedNotificationSubscriber,ProcessFailedNotification>();
        serviceCollection.AddIpcSubscriber<ProcessCompletedNotificationSubscriber,ProcessCompletedNotification>();
        serviceCollection.AddIpcSubscriber<ProgressNotificationSubscriber,ProgressNotification>();
        return serviceCollection;
    }
}
