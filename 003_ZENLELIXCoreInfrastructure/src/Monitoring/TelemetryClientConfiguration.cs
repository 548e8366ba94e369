/*
 * Lazily loads one Application Insights TelemetryConfiguration from ApplicationInsights.config in
 * the base directory and shares it through a singleton. The first successful read of Configuration
 * parses the file, adds five modules to the global TelemetryModules list, and initializes every
 * module in that list against the new configuration. TelemetryEngine.Initialize builds its client
 * from this configuration, and SetDeveloperMode also triggers the load.
 */
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.EventCounterCollector;
using Microsoft.ApplicationInsights.Extensibility.Implementation;
using Microsoft.ApplicationInsights.Extensibility.Implementation.Tracing;
using Microsoft.ApplicationInsights.WindowsServer;

namespace ZENLELIX.Core.Infrastructure.Monitoring;

internal class TelemetryClientConfiguration
{
    private static readonly string TelemetryConfigurationPath =
        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ApplicationInsights.config");

    private TelemetryConfiguration _telemetryConfiguration;

    private static TelemetryClientConfiguration _instance;

    private TelemetryClientConfiguration()
    {
    }

    public static TelemetryClientConfiguration Instance => _instance ??= new TelemetryClientConfiguration();

    /// <summary>
    /// The field is assigned only after a successful load. If the file is missing, the exception
    /// leaves it null, so every later access retries.
    /// </summary>
    public TelemetryConfiguration Configuration => _telemetryConfiguration ??= GetTelemetryConfigurationFromFile();

    private static TelemetryConfiguration GetTelemetryConfigurationFromFile()
    {
        if (!File.Exists(TelemetryConfigurationPath))
        {
            throw new FileNotFoundException("Telemetry configuration not found");
        }

        var telemetry = TelemetryConfiguration.CreateFromConfiguration(File.ReadAllText(TelemetryConfigurationPath));
        InitializeModules(telemetry);

        return telemetry;
    }

    public void SetDeveloperMode(bool developerMode)
    {
        // Reading Configuration here can throw FileNotFoundException. With DeveloperMode on, the
        // channel sends items without buffering.
        Configuration.TelemetryChannel.DeveloperMode = developerMode;
    }

    private static void InitializeModules(TelemetryConfiguration configuration)
    {
        // Modules go into the process-wide TelemetryModules list, not into the configuration
        // object. The loop below therefore initializes these five plus any modules already in that
        // list.
        TelemetryModules.Instance.Modules.Add(new Modules.UnhandledExceptionTelemetryModule());
        TelemetryModules.Instance.Modules.Add(new Modules.UnobservedExceptionTelemetryModule());
        TelemetryModules.Instance.Modules.Add(new Microsoft.ApplicationInsights.WindowsServer.
            UnobservedExceptionTelemetryModule());
        TelemetryModules.Instance.Modules.Add(new EventCounterCollectionModule());
        TelemetryModules.Instance.Modules.Add(new DiagnosticsTelemetryModule());

        foreach (var module in TelemetryModules.Instance.Modules)
        {
            module.Initialize(configuration);
        }
    }
}
