/*
 * Registers an options binding for each settings class, using the configuration section that
 * carries the class's own name, and does the same for the resilience retry options. Nothing is
 * read here. Each Configure call records a binding that runs when those options are first
 * requested from the built provider. A missing section binds nothing, so that class keeps its
 * property defaults, such as empty strings and zero timeouts.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;

namespace ZENLELIX.Assistant.Settings.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Returns the same collection so calls can be chained, and it must run before the service
        /// provider is built.
        /// </summary>
        public static IServiceCollection AddAssistantSettings(this IServiceCollection serviceCollection, IConfiguration configuration)
        {
            // Section keys are matched case-insensitively, and a misspelt key silently leaves that
            // class at its defaults.
            serviceCollection.Configure<AutoUpgradeServiceClientSettings>(configuration.GetSection("AutoUpgradeServiceClientSettings"));
            serviceCollection.Configure<AutoUpgradeSettings>(configuration.GetSection("AutoUpgradeSettings"));
            serviceCollection.Configure<AllProductsServiceClientSettings>(configuration.GetSection("AllProductsServiceClientSettings"));
            serviceCollection.Configure<UserProductsServiceClientSettings>(configuration.GetSection("UserProductsServiceClientSettings"));
            serviceCollection.Configure<Auth0Settings>(configuration.GetSection("Auth0Settings"));
            serviceCollection.Configure<BrowserAuthenticationSettings>(configuration.GetSection("BrowserAuthenticationSettings"));
            serviceCollection.Configure<RegistrySettings>(configuration.GetSection("RegistrySettings"));
            serviceCollection.Configure<IpcServerSettings>(configuration.GetSection("IpcServerSettings"));
            serviceCollection.Configure<RedirectUriMapSettings>(configuration.GetSection("RedirectUriMapSettings"));
            serviceCollection.Configure<HttpConfidentialClientLoggerSettings>(configuration.GetSection("HttpConfidentialClientLoggerSettings"));
            serviceCollection.Configure<PersonalAccessTokenSettings>(configuration.GetSection("PersonalAccessTokenSettings"));
            serviceCollection.Configure<PersonalAccessTokenServiceClientSettings>(configuration.GetSection("PersonalAccessTokenServiceClientSettings"));
            serviceCollection.Configure<ApplicationFileNamesSettings>(configuration.GetSection("ApplicationFileNamesSettings"));


            // Registered under the default options name, so these values reach only the code that
            // reads the unnamed instance.
            serviceCollection.Configure<HttpRetryStrategyOptions>(configuration.GetSection("HttpRetryStrategyOptions"));

            return serviceCollection;
        }
    }
}
