/*
 * Registers the open generic publisher, so a publisher for any class message type can be injected,
 * with a new instance per resolution.
 */
using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Assistant.Messaging.Extensions;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAssistantMessaging(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient(typeof(IPublisher<>), typeof(Publisher<>));

        return serviceCollection;
    }
}
