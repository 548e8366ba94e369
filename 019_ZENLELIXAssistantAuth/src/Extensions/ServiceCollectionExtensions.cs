/*
 * Registers the authentication services, request handlers, and browser launchers with dependency
 * injection. Shared state such as tokens and the auth method lives in singletons. Per-use objects
 * are transient: the loopback listener and the DelegatingHandlers. The personal access token
 * service is a typed HttpClient configured from settings, with confidential logging and a retry
 * policy.
 */
using ZENLELIX.Assistant.Auth.Browser.SystemBrowsers;
using ZENLELIX.Assistant.Auth.Handlers;
using ZENLELIX.Assistant.Auth.Interfaces;
using ZENLELIX.Assistant.Auth.PersonalAccessToken;
using ZENLELIX.Assistant.Auth.Services;
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Assistant.Utilities.Extensions;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Infrastructure.Resiliance;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;

namespace ZENLELIX.Assistant.Auth.Extensions;
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddAuth(this IServiceCollection serviceCollection)
    {
        // Singletons give every consumer one shared instance of these services, including the
        // current tokens.
        serviceCollection.AddSingleton<IPortProvider, PortProvider>();
        serviceCollection.AddSingleton<IRedirectUriMapService, RedirectUriMapService>();
        serviceCollection.AddSingleton<IRefreshTokenStorage, RefreshTokenStorage>();
        serviceCollection.AddSingleton<IAuthenticationService, AuthenticationService>();
        serviceCollection.AddSingleton<IAuthenticationMethodManager, AuthenticationMethodManager>();

        // Transient, so each resolution gets its own listener to start and dispose.
        serviceCollection.AddTransient<ILoopbackListener, LoopbackListener>();

        // The handlers are transient, so each HttpClient pipeline gets a fresh instance. A
        // DelegatingHandler instance can sit in only one pipeline.
        serviceCollection.AddTransient<AuthorizationClientHandler>();
        serviceCollection.AddTransient<Auth0IdParameterClientHandler>();
        serviceCollection.AddTransient<PersonalAccessTokenParameterClientHandler>();
        serviceCollection.AddTransient<AccessTokenParameterClientHandler>();


        // BaseUri must be an absolute URI, or new Uri throws when the client is built.
        // TimeoutSeconds of 30 gives a 30-second timeout.
        serviceCollection.AddHttpClient<IPersonalAccessTokenService, PersonalAccessTokenService>((serviceProvider, client) =>
        {
            var settings = serviceProvider.GetRequiredService<IOptions<PersonalAccessTokenServiceClientSettings>>().Value;
            client.BaseAddress = new Uri(settings.BaseUri);
            client.Timeout = TimeSpan.FromSeconds(settings.TimeoutSeconds);
        })
                          .ConfigureConfidentialLogging()
                          .AddRetryPolicy();

        serviceCollection.AddSingleton<ISystemBrowserFactory, SystemBrowserFactory>();
        // Registered by concrete class, not as ISystemBrowserStartInfo, so consumers must request
        // the class itself.
        serviceCollection.AddSingleton<ChromiumBrowserStartInfo>();
        serviceCollection.AddSingleton<FirefoxBrowserStartInfo>();
        return serviceCollection;
    }
}
