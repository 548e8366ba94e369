/*
 * Registers the upgrade service and package manager as singletons and configures the HttpClient
 * for AutoUpgradeService. The lambda reads AutoUpgradeServiceClientSettings each time a client is
 * created. BaseUri must be an absolute URI or new Uri throws, and TimeoutSeconds becomes the
 * client timeout.
 */
using ZENLELIX.Assistant.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace ZENLELIX.Assistant.AutoUpgrade.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAssistantAutoUpgrade(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddSingleton<IAutoUpgradeService, AutoUpgradeService>();
        serviceCollection.AddSingleton<IPackageManger, PackageManger>();

        serviceCollection.AddHttpClient<IAutoUpgradeService, AutoUpgradeService>((serviceProvider, client) =>
        {
            AutoUpgradeServiceClientSettings autoUpgradeSettings =
                serviceProvider.GetRequiredService<IOptions<AutoUpgradeServiceClientSettings>>()
                    .Value;
            client.BaseAddress = new Uri(autoUpgradeSettings.BaseUri);
            client.Timeout = TimeSpan.FromSeconds(autoUpgradeSettings.TimeoutSeconds);
        });

        return serviceCollection;
    }
}
