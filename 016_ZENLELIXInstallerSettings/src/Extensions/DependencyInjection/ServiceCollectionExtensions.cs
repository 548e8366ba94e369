/*
 * Binds each settings class, and the resilience library's HttpRetryStrategyOptions, to the
 * configuration section with the same name as the type. Configure only records the binding, and
 * values are read when IOptions of that type is resolved. A missing section leaves the defaults
 * (zero timeouts, empty strings). The collection is returned so calls can be chained.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;

namespace ZENLELIX.Installer.Settings.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddZenlelixInstallerSettings(
           this IServiceCollection serviceCollection,
           IConfiguration configuration)
        {
            // Configure services
            serviceCollection.Configure<DependenciesServiceClientSettings>(
                configuration.GetSection("DependenciesServiceClientSettings"));

            serviceCollection.Configure<ProductDownloadServiceClientSettings>(
                configuration.GetSection("ProductDownloadServiceClientSettings"));

            serviceCollection.Configure<ProductInstallerServiceSettings>(
                configuration.GetSection("ProductInstallerServiceSettings"));

            // Registering these options here does not attach a retry pipeline to any HTTP client.
            serviceCollection.Configure<HttpRetryStrategyOptions>(
                configuration.GetSection("HttpRetryStrategyOptions"));

            return serviceCollection;
        }
    }
}
