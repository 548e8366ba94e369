/*
 * Registers the IPC pieces with dependency injection for either side of the pipe. Server setup and
 * client setup each bind their options and add the shared serializer and message handler. Each
 * then registers one concrete singleton and exposes it under both its public interface and its
 * publishing-channel interface, so callers and publishers reach the same pipe instance.
 * Subscribers are added per message type so that the handler can resolve them through the closed
 * generic interface.
 */
using ZENLELIX.Core.InterProcessCommunication.Configuration;
using ZENLELIX.Core.InterProcessCommunication.Entities;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.InterProcessCommunication.MessageHandling;
using H.Pipes;

using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Core.InterProcessCommunication.Serialization;

namespace ZENLELIX.Core.InterProcessCommunication.Extensions;

public static class ServiceCollectionExtensions
{
    private static IServiceCollection AddIpc(this IServiceCollection serviceCollection)
    {   
        serviceCollection.AddTransient<IPipeMessageSerializer, PipeMessageSerializer>();
        serviceCollection.AddTransient<IIpcMessageHandler, IpcMessageHandler>();
        return serviceCollection;
    }

    public static IServiceCollection AddIpcServer(this IServiceCollection serviceCollection, Action<IpcServerConfiguration> configuration)
    {
        serviceCollection.Configure<IpcServerConfiguration>(configuration);
        serviceCollection.AddIpc();
        serviceCollection.AddSingleton<IpcServer>();
        // Forwarding to the concrete registration keeps a single IpcServer; registering the
        // interface with its own implementation type would create a second pipe server.
        serviceCollection.AddSingleton<IIpcServer>(o => o.GetRequiredService<IpcServer>());
        serviceCollection.AddSingleton<IIpcServerPublishingChannel>(o => o.GetRequiredService<IpcServer>());
        // This is an open generic registration, so any message type gets a publisher without a
        // registration of its own.
        serviceCollection.AddTransient(typeof(IIpcServerPublisher<>), typeof(IpcServerPublisher<>));
        return serviceCollection;
    }

    public static IServiceCollection AddIpcClient(this IServiceCollection serviceCollection, Action<IpcClientConfiguration> configuration)
    {
        serviceCollection.Configure<IpcClientConfiguration>(configuration);
        serviceCollection.AddIpc();
        serviceCollection.AddSingleton<IpcClient>();
        serviceCollection.AddSingleton<IIpcClient>(o => o.GetRequiredService<IpcClient>());
        serviceCollection.AddSingleton<IIpcClientPublishingChannel>(o => o.GetRequiredService<IpcClient>());
        serviceCollection.AddTransient(typeof(IIpcClientPublisher<>), typeof(IpcClientPublisher<>));

        return serviceCollection;
    }

    public static IServiceCollection AddIpcSubscriber<T, TMessage>(this IServiceCollection serviceCollection) where T : class, IIpcSubscriber<TMessage>
    {
        // The handler resolves IIpcSubscriber<TMessage> with GetService, so if two subscribers are
        // registered for one message type, only the last one receives it.
        serviceCollection.AddSingleton<IIpcSubscriber<TMessage>, T>();
        return serviceCollection;
    }
}
