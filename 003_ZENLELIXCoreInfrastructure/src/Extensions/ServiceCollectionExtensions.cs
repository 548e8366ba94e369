/*
 * Registration helpers that wire logging, telemetry, result handling, encrypted file storage and
 * an HTTP proxy filter into a dependency injection container. Telemetry runs through process-wide
 * singletons. AddApplicationInsights configures TelemetryClientConfiguration.Instance, initializes
 * TelemetryEngine.Instance, and then registers those same instances, so resolved objects and
 * static access share one state. AddApplicationInsightsSerilog sends Serilog events through that
 * same telemetry configuration. Most helpers return the collection so calls can be chained.
 */
using ZENLELIX.Core.Infrastructure.FileProtection;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.Infrastructure.Monitoring;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Core.Infrastructure.Monitoring.Converters;
using ZENLELIX.Core.Infrastructure.Proxy;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Http;
using Serilog;
using Serilog.Events;

namespace ZENLELIX.Core.Infrastructure.Extensions;

public static class ServiceCollectionExtensions
{
    public static void AddApplicationInsightsSerilog(this IServiceCollection services,
        ApplicationTelemetryConfiguration configuration)
    {
        // Events from Verbose upward pass, except those from the Microsoft.Extensions.Http source,
        // which need Information or higher. Every event gets an ApplicationName property and is
        // converted by CustomTraceTelemetryConverter.
        var logger = new LoggerConfiguration()
            .MinimumLevel.Verbose()
            .MinimumLevel.Override("Microsoft.Extensions.Http", LogEventLevel.Information)
            .Enrich.WithProperty("ApplicationName", configuration.ApplicationName)
            .WriteTo.ApplicationInsights(TelemetryClientConfiguration.Instance.Configuration,
                new CustomTraceTelemetryConverter(), LogEventLevel.Verbose)
            .CreateLogger();

        // dispose: false keeps the Serilog logger alive when the logging provider is disposed.
        services.AddLogging(builder => { builder.AddSerilog(logger, dispose: false); });
    }

    public static void AddSerilog(this IServiceCollection services, LoggerConfiguration configuration)
    {
        services.AddLogging(builder => { builder.AddSerilog(configuration.CreateLogger(), dispose: false); });
    }

    public static IServiceCollection AddApplicationInsights(this IServiceCollection services,
        IConfiguration configuration)
    {
        var telemetryConfig =
            configuration.GetSection("ApplicationTelemetryConfiguration")
                .Get<ApplicationTelemetryConfiguration>();

        // A missing section makes Get return null, and the throw stops startup before any
        // telemetry singleton is touched.
        if (telemetryConfig == null)
        {
            throw new ArgumentException("ApplicationTelemetryConfiguration configuration does not exist");
        }

        TelemetryClientConfiguration.Instance.SetDeveloperMode(telemetryConfig.IsTestEnvironment);

        // Buffer capacity and sending interval are applied only when the channel is an
        // InMemoryChannel. Any other channel type keeps its own settings.
        if (TelemetryClientConfiguration.Instance.Configuration.TelemetryChannel is InMemoryChannel channel)
        {
            channel.MaxTelemetryBufferCapacity = telemetryConfig.MaxTelemetryBufferCapacity;
            channel.SendingInterval = telemetryConfig.SendingInterval;
        }

        TelemetryEngine.Instance.Initialize(ClientAwareTelemetry.Instance, telemetryConfig);
        services.Configure<ApplicationTelemetryConfiguration>(configuration.GetSection("ApplicationTelemetryConfiguration"));
        // Existing instances are registered, not types, so the container hands out the same
        // objects that were initialized above.
        services.AddSingleton<ITelemetryEngine>(TelemetryEngine.Instance);
        services.AddSingleton<IClientAwareTelemetry>(ClientAwareTelemetry.Instance);

        AddResultProviderWithMonitoring(services);

        return services;
    }

    public static IServiceCollection AddResultProviderWithMonitoring(this IServiceCollection services)
    {
        // Each resolution builds a new provider. If both this and AddResultProvider are called,
        // resolving a single IResultProvider returns whichever was registered last.
        services.AddTransient<IResultProvider, ResultProviderWithMonitoring>();

        return services;
    }

    public static IServiceCollection AddResultProvider(this IServiceCollection services)
    {
        services.AddTransient<IResultProvider, ResultProvider>();

        return services;
    }

    public static IServiceCollection AddFileProtection(this IServiceCollection serviceCollection)
    {
        serviceCollection.AddTransient<IProtectedFile, ProtectedFile>();

        return serviceCollection;
    }

    public static IServiceCollection AddProtectedFiles<T>(this IServiceCollection serviceCollection)
        where T : class, new()
    {
        // Each closed type T gets its own registration, and one instance serves every resolution
        // of IProtectedFile<T>.
        serviceCollection.AddSingleton<IProtectedFile<T>, ProtectedFile<T>>();

        return serviceCollection;
    }

    /// <summary>
    /// Allow using default HttpClient factory with Global Proxy.
    /// This will affect all services registered to use HttpClient (even thirdparty ones)
    /// </summary>
    /// <typeparam name="TProxySettingsService">Implementation of IProxySettingsProvider</typeparam>
    public static IServiceCollection AddGlobalHttpProxy<TProxySettingsService>(this IServiceCollection services)
        where TProxySettingsService : IProxySettingsProvider
    {
        // The settings provider is a singleton, so its dependencies are resolved from the root
        // container.
        services.AddSingleton(typeof(IProxySettingsProvider), typeof(TProxySettingsService));
        services.AddSingleton<IHttpClientHandlerProxyConfigurator, HttpClientHandlerProxyConfigurator>();
        services.AddSingleton<IHttpMessageHandlerBuilderFilter, HttpProxyMessageHandlerFilter>();

        return services;
    }
}
