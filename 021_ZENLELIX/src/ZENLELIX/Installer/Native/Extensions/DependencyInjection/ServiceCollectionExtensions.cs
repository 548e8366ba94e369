using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Installer.Native.Extensions.DependencyInjection;

/// <summary>
/// Contains extension methods for <see cref="IServiceCollection"/>.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers <see cref="IMsiInstaller"/> and <see cref="IMsiProductGuidProvider"/> with dependency injection container.
    /// <br/>
    /// This is a prerequisite for using the <see cref="IMsiInstaller"/>
    /// within your application's dependency injection framework.
    /// <br/>
    /// <b>BEST PRACTICE - CALL THIS EXTENSION METHOD TO ENSURE ALL PREREQUISITES ARE REGISTERED.</b>
    /// </summary>
    /// <param name="serviceCollection"> <see cref="IServiceCollection"/> into which service registrations should
    /// be made.</param>
    /// <returns>The modified <see cref="IServiceCollection"/>.</returns>
    public static IServiceCollection AddZenlelixInstallerNative(this IServiceCollection serviceCollection)
    {
        // Both services are singletons, so every install shares one MsiInstaller instance and its
        // progress fields; running two installs at the same time would mix their progress state.
        _ = serviceCollection.AddSingleton<IMsiInstaller, MsiInstaller>();
        _ = serviceCollection.AddSingleton<IMsiProductGuidProvider, MsiProductGuidProvider>();
        return serviceCollection;
    }
}
