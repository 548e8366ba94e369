/*
 * Registers the assistant's services in the dependency-injection container in one call and returns
 * the same collection so calls can be chained. Product catalog, installation, launching, licensing
 * and messaging types are bound to their interfaces, some as singletons and others as transient.
 * The two product-catalog clients are then registered again as typed HttpClients. Each takes its
 * base address and timeout from its own options class, and its requests pass through three
 * parameter handlers. AutoMapper is set up from the loaded assemblies so the clients can map API
 * models to entities.
 */
using System;
using ZENLELIX.Assistant.Auth.Handlers;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Assistant.Native.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Services.ZenlelixProducts.AvailableProductsService;
using ZENLELIX.Assistant.Services.ZenlelixProducts.InstalledProductsService;
using ZENLELIX.Assistant.Services.ZenlelixProducts.Launching;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient;
using ZENLELIX.Assistant.Services.ZenlelixProducts.ProductsServicesClient.Interfaces;
using ZENLELIX.Assistant.Services.ZenlelixProducts.UpgradeFinding;
using ZENLELIX.Assistant.Services.Licensing;
using ZENLELIX.Assistant.Services.Licensing.FilePaths;
using ZENLELIX.Assistant.Services.Proxy;
using ZENLELIX.Assistant.Services.ProductInstallation;
using ZENLELIX.Assistant.Services.Utilities;
using ZENLELIX.Assistant.Services.Utilities.Interfaces;
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Assistant.Utilities.Extensions;
using ZENLELIX.Core.Infrastructure.Extensions;
using ZENLELIX.Core.Infrastructure.Proxy.Entities;
using ZENLELIX.Core.Infrastructure.Resiliance;
using ZENLELIX.Core.Utilities.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ZENLELIX.Assistant.Services.Extensions.DependencyInjection;

public static class ServiceCollectionExtensions
{
  /// <summary>
  ///   Adds ZENLELIXAssistant services to the service collection
  /// </summary>
  /// <param name="serviceCollection"></param>
  public static IServiceCollection AddAssistantInfrastructureServices(this IServiceCollection serviceCollection)
  {
    serviceCollection.AddGlobalHttpProxy<ProxySettingsService>();
    serviceCollection.AddCommandExecutor();
    serviceCollection.AddRegistryPathFinder();
    serviceCollection.AddFileDownloader();
    serviceCollection.AddElevatedApplicationStarter();
    serviceCollection.AddFileProtection();

    //ZENLELIX Products
    serviceCollection.AddSingleton<IAvailableProductsService, ZenlelixProducts.AvailableProductsService.AvailableProductsService>();
    // A singleton is built once, so the transient watcher, finders, clients and licensing services
    // it takes are created once and kept. The same watcher instance is therefore reused by every
    // call.
    serviceCollection.AddSingleton<IInstalledProductsService, ZenlelixProducts.InstalledProductsService.InstalledProductsService>();
    serviceCollection.AddSingleton<IProductRegistryFinder, ProductRegistryFinder>();
    // Transient means each consumer gets its own instance, and a singleton consumer keeps the one
    // it was built with.
    serviceCollection.AddTransient<IUpgradeFinder, UpgradeFinder>();
    serviceCollection.AddTransient<IProductRegistryWatcher, ProductRegistryWatcher>();

    serviceCollection.AddTransient<IProductInstallerService, ProductInstallerService>();

    // The container resolves the last registration of a service type. The AddHttpClient calls
    // below for these same interfaces therefore take precedence, and resolved clients receive the
    // configured HttpClient.
    serviceCollection.AddTransient<IUserProductsServiceClient, UserProductsServiceClient>();
    serviceCollection.AddTransient<IAllProductsServiceClient, AllProductsServiceClient>();

    serviceCollection.AddSingleton<IProductLauncher, ProductLauncher>();

    // Licensing
    serviceCollection.AddTransient<IProductLicensePathService, ProductLicensePathService>();
    serviceCollection.AddTransient<IProductLevelPathService, ProductLevelPathService>();
    serviceCollection.AddTransient<IProductLicenseService, ProductLicenseService>();
    serviceCollection.AddTransient<IProductLevelService, ProductLevelService>();

    // Named/Typed HttpClients
    //
    // Note: Visual studio "find usages" and "find references" doesn't seem to work with Named HttpClients
    // because they are passed in by string.  If you need to find usages, you can search the entire solution
    // for the string to find references.
    serviceCollection
                .AddHttpClient<IUserProductsServiceClient, UserProductsServiceClient>(
                  (serviceProvider, client) =>
                  {
                    // The options are resolved each time a client's HttpClient is configured, so
                    // the values come from whatever is bound to UserProductsServiceClientSettings
                    // at that point.
                    var productsClientSettings = serviceProvider
                                                .GetRequiredService<IOptions<UserProductsServiceClientSettings>>().Value;
                    // The client calls GetFromJsonAsync with an empty relative URI, so requests go
                    // to exactly this address. A BaseUri that is not an absolute URI makes the Uri
                    // constructor throw UriFormatException.
                    client.BaseAddress = new Uri(productsClientSettings.BaseUri);
                    // For example, TimeoutSeconds = 30 gives a 30-second timeout. HttpClient
                    // rejects a zero or negative timeout with ArgumentOutOfRangeException.
                    client.Timeout = TimeSpan.FromSeconds(productsClientSettings.TimeoutSeconds);
                  })
                .ConfigureConfidentialLogging()
                .AddHttpMessageHandler(serviceProvider =>
                {
                  // Handlers run in the order added, the first being outermost. An outgoing
                  // request therefore passes the Auth0Id handler, then the AccessToken handler,
                  // then the PersonalAccessToken handler. GetRequiredService throws if a handler
                  // type is not registered.
                  return serviceProvider.GetRequiredService<Auth0IdParameterClientHandler>();
                })
                .AddHttpMessageHandler(serviceProvider =>
                {
                  return serviceProvider.GetRequiredService<AccessTokenParameterClientHandler>();
                })
                .AddHttpMessageHandler(serviceProvider =>
                {
                  return serviceProvider.GetRequiredService<PersonalAccessTokenParameterClientHandler>();
                })
                .AddRetryPolicy();

    // This has the same setup as the client above but reads AllProductsServiceClientSettings. The
    // two clients can therefore point at different endpoints with different timeouts.
    serviceCollection.AddHttpClient<IAllProductsServiceClient, AllProductsServiceClient>(
                       (serviceProvider, client) =>
                       {
                         var productsClientSettings = serviceProvider.GetRequiredService<IOptions<AllProductsServiceClientSettings>>()
                                                                    .Value;
                         client.BaseAddress = new Uri(productsClientSettings.BaseUri);
                         client.Timeout = TimeSpan.FromSeconds(productsClientSettings.TimeoutSeconds);
                       })
                     .ConfigureConfidentialLogging()
                     .AddHttpMessageHandler(serviceProvider =>
                     {
                       return serviceProvider.GetRequiredService<Auth0IdParameterClientHandler>();
                     })
                     .AddHttpMessageHandler(serviceProvider =>
                     {
                       return serviceProvider.GetRequiredService<AccessTokenParameterClientHandler>();
                     })
                     .AddHttpMessageHandler(serviceProvider =>
                     {
                       return serviceProvider.GetRequiredService<PersonalAccessTokenParameterClientHandler>();
                     })
                     .AddRetryPolicy();

    // Messaging
    serviceCollection.AddTransient<IPublisher<Progress>, Publisher<Progress>>();
    // Each message type has its own publisher registration, and being transient, every consumer
    // receives a fresh Publisher instance.
    serviceCollection.AddTransient<IPublisher<RegistryChanged>, Publisher<RegistryChanged>>();
    serviceCollection.AddTransient<IPublisher<ProductsOwnerChanged>, Publisher<ProductsOwnerChanged>>();

    // Native Functionality 
    serviceCollection.AddAssistantNative();
    serviceCollection.AddFileProtection();

    serviceCollection.AddSingleton<IProxySettingsService, ProxySettingsService>();

    // AutoMapper scans only the assemblies loaded into the AppDomain at this moment. Mapping
    // profiles in assemblies loaded later are not picked up, and the clients' model-to-entity
    // mappings depend on what is found here.
    serviceCollection.AddAutoMapper(AppDomain.CurrentDomain.GetAssemblies());

    // Proteced files
    serviceCollection.AddProtectedFiles<HttpProxySettings>();

    return serviceCollection;
  }
}
