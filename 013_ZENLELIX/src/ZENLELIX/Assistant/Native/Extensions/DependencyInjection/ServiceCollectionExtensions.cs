/*
 * Adds the native restart scheduler to a dependency-injection container and returns the same
 * collection so registrations can chain.
 */
using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Assistant.Native.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAssistantNative(this IServiceCollection serviceCollection)
    {
        // One shared instance serves every request for the interface.
        serviceCollection.AddSingleton<IApplicationRestartScheduler, ApplicationRestartScheduler>();

        return serviceCollection;
    }
}
