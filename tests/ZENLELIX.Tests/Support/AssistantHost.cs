/*
 * Builds the Assistant's service container on in-memory configuration for tests. The configuration
 * holds every service address, the IPC pipe name, telemetry names, the confidential log parameters
 * and a short retry delay. Callers can override settings and replace registrations. Tests pass a
 * unique pipe name and, when they need one, the base address of a LocalHttpServer.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Auth.Extensions;
using ZENLELIX.Assistant.AutoUpgrade.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Installer.Communication.Extensions;
using ZENLELIX.Assistant.Instances.Communication.Extensions;
using ZENLELIX.Assistant.Messaging.Extensions;
using ZENLELIX.Assistant.RuntimeSettings;
using ZENLELIX.Assistant.Services.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Settings.Extensions.DependencyInjection;
using ZENLELIX.Core.Infrastructure.Extensions;

namespace ZENLELIX.Tests.Support;

/// <summary>
/// The Assistant's services registered as its App does, without the WPF view models, on settings
/// that point its services at this machine.
/// </summary>
public static class AssistantHost
{
    /// <summary>
    /// Keeps the two runtime settings as plain properties, so the container can resolve
    /// IRuntimeSettingsService without the App.
    /// </summary>
    private sealed class RuntimeSettingsService : IRuntimeSettingsService
    {
        public bool HasUacRights { get; set; }
        public int ThemeType { get; set; }
    }

    public static ServiceProvider Build(string pipeName, string serviceBaseUri = "http://localhost:1/", Action<IServiceCollection>? replace = null,
        Dictionary<string, string?>? settings = null)
    {
        // The settings collection is added after the base one, so any key in it overrides the same
        // key here. The 100 ms retry delay keeps failing requests from waiting long between
        // retries.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["AutoUpgradeServiceClientSettings:BaseUri"] = serviceBaseUri + "auto-upgrade",
            ["AutoUpgradeServiceClientSettings:TimeoutSeconds"] = "30",
            ["IpcServerSettings:PipeName"] = pipeName,
            ["IpcServerSettings:WaitForClientConnectS"] = "30",
            ["ApplicationTelemetryConfiguration:ApplicationDirectoryName"] = "ZENLELIX",
            ["ApplicationTelemetryConfiguration:ApplicationName"] = "Assistant",
            ["UserProductsServiceClientSettings:BaseUri"] = serviceBaseUri + "user-products",
            ["UserProductsServiceClientSettings:TimeoutSeconds"] = "30",
            ["AllProductsServiceClientSettings:BaseUri"] = serviceBaseUri + "all-products",
            ["AllProductsServiceClientSettings:TimeoutSeconds"] = "30",
            ["PersonalAccessTokenServiceClientSettings:BaseUri"] = serviceBaseUri + "pat",
            ["PersonalAccessTokenServiceClientSettings:TimeoutSeconds"] = "30",
            ["HttpConfidentialClientLoggerSettings:ConfidentialUriParameters:0"] = "pat",
            ["HttpConfidentialClientLoggerSettings:ConfidentialUriParameters:1"] = "at",
            ["HttpRetryStrategyOptions:Delay"] = "00:00:00.100",
        }).AddInMemoryCollection(settings ?? []).Build();

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IConfiguration>(configuration);
        services.AddAssistantSettings(configuration);
        services.AddApplicationInsights(configuration);
        // The same pipe name goes to the installer communication, the internal client and
        // IpcServerSettings, so they all meet on one pipe.
        services
            .AddAssistantInfrastructureServices()
            .AddAssistantAutoUpgrade()
            .AddAssistantMessaging()
            .AddAuth()
            .AddInstallerCommunication(c => c.PipeName = pipeName)
            .AddZenlelixAssistantInternalCommunicationClient(c =>
            {
                c.PipeName = pipeName;
                c.AutoReconnect = false;
            });
        services.AddSingleton<IRuntimeSettingsService, RuntimeSettingsService>();
        // Runs after every other registration, so a service added here is the last one and wins
        // when a single instance is resolved.
        replace?.Invoke(services);
        return services.BuildServiceProvider();
    }
}
