/*
 * Registers this library's services with a Microsoft dependency-injection container, all as
 * transient, so each resolution builds a new instance. Each method returns the same collection for
 * chaining. Calling several of them registers some services more than once, and the container then
 * resolves a single service to the last registration.
 */
using ZENLELIX.Core.Utilities.CommandExecuting;
using ZENLELIX.Core.Utilities.ElevatedStartup;
using ZENLELIX.Core.Utilities.FileDownloading;
using ZENLELIX.Core.Utilities.FileUtilities;
using ZENLELIX.Core.Utilities.Licensing;
using ZENLELIX.Core.Utilities.RegistryPathFinding;
using Microsoft.Extensions.DependencyInjection;

namespace ZENLELIX.Core.Utilities.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// FileDownloader's constructor needs IFileInfoService, which this method does not register.
    /// Call AddFileDownloader or register it elsewhere before resolving IFileDownloader.
    /// </summary>
    public static IServiceCollection AddCommonUtilities(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IFileDownloader, FileDownloader>();
        serviceCollection.AddTransient<IRegistryPathFinder, RegistryPathFinder>();
        serviceCollection.AddTransient<ICommandExecutor, CommandExecutor>();

        return serviceCollection;
    }

    public static IServiceCollection AddFileDownloader(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IFileDownloader, FileDownloader>();
        serviceCollection.AddTransient<IFileInfoService, FileInfoService>();
        return serviceCollection;
    }

    public static IServiceCollection AddRegistryPathFinder(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IRegistryPathFinder, RegistryPathFinder>();
        return serviceCollection;
    }

    public static IServiceCollection AddCommandExecutor(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<ICommandExecutor, CommandExecutor>();
        return serviceCollection;
    }

    /// <summary>
    /// ProductLevelSetterService's constructor also takes IRegistryPathFinder and an
    /// IResultProvider, and the license service takes the result provider, so these must be
    /// registered before either can be resolved.
    /// </summary>
    public static IServiceCollection AddProductLevelSetterService(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IProductLevelSetterService, ProductLevelSetterService>();
        return serviceCollection;
    }

    public static IServiceCollection AddProductLicenseSetterService(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IProductLicenseSetterService, ProductLicenseSetterService>();
        return serviceCollection;
    }

    public static IServiceCollection AddElevatedApplicationStarter(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IElevatedApplicationStarter, ElevatedApplicationStarter>();
        return serviceCollection;
    }
}
