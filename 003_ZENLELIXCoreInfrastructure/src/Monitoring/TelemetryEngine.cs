/*
 * Process-wide facade over an Application Insights TelemetryClient for events, traces,
 * dependencies, operations and exceptions. Initialize stores the identity source and settings.
 * Only when IsApplicationInsightsEnabled is set does it create the client from
 * TelemetryClientConfiguration and fill its context with version, a fresh session id, OS and
 * architecture. Every tracking method does nothing, or returns null for operation starters, while
 * TelemetryClient is null. Calls made before Initialize or with Application Insights off are
 * therefore dropped. The initializers and the Serilog converter read the client's operation parent
 * id from this singleton, and Stop flushes buffered items.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Core.Infrastructure.Monitoring.Extensions;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZENLELIX.Core.Infrastructure.Monitoring;

public sealed class TelemetryEngine : ITelemetryEngine
{
    public TelemetryClient TelemetryClient { get; private set; }

    private static TelemetryEngine _instance;

    public static TelemetryEngine Instance => _instance ??= new TelemetryEngine();

    private IClientAwareTelemetry _clientAwareTelemetry;

    private ApplicationTelemetryConfiguration _applicationTelemetryConfiguration;

    /// <summary>
    /// Always labeled Windows, with major.minor.build from OSVersion. For example, 10.0.19045.0
    /// gives "Windows 10.0.19045".
    /// </summary>
    private readonly string OperatingSystem = $"Windows {Environment.OSVersion.Version.ToString(3)}";
    private readonly string ProcessArchitecture = Environment.Is64BitProcess ? "X64" : "X86";
    private readonly string OsArchitecture = Environment.Is64BitOperatingSystem ? "X64" : "X86";

    private TelemetryEngine()
    {
    }

    /// <summary>
    /// Synchronized locks on the instance, so concurrent calls run one at a time. A repeat call
    /// with Application Insights disabled returns before touching TelemetryClient, leaving any
    /// earlier client in place.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void Initialize(IClientAwareTelemetry clientAwareTelemetry,
        ApplicationTelemetryConfiguration applicationTelemetryConfiguration)
    {
        _clientAwareTelemetry = clientAwareTelemetry;
        _applicationTelemetryConfiguration = applicationTelemetryConfiguration;

        if (!_applicationTelemetryConfiguration.IsApplicationInsightsEnabled)
        {
            return;
        }
        
        // The first load reads ApplicationInsights.config. If it is missing, the exception escapes
        // Initialize with the settings already stored and TelemetryClient unchanged.
        TelemetryClient = new TelemetryClient(TelemetryClientConfiguration.Instance.Configuration);

        TelemetryClient.Context.Component.Version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version
            .ToString();
        TelemetryClient.Context.Session.Id = Guid.NewGuid().ToString();
        TelemetryClient.Context.Device.OperatingSystem = OperatingSystem;
        TelemetryClient.Context.GlobalProperties["Process architecture"] = ProcessArchitecture;
        TelemetryClient.Context.GlobalProperties["OS architecture"] = OsArchitecture;
        // The session id doubles as the operation parent id. CustomOperationTelemetryInitializer
        // and CustomTraceTelemetryConverter copy it onto every item, so one run shares one parent.
        TelemetryClient.Context.Operation.ParentId = TelemetryClient.Context.Session.Id;
        TelemetryClient.Context.Cloud.RoleInstance = TelemetryClient.Context.Device.Id;
        TelemetryClient.Context.Cloud.RoleName = TelemetryClient.Context.Device.Id;
    }

    public void TrackEvent(string eventName, IDictionary<string, string> properties = null)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        EventTelemetry eventTelemetry = new EventTelemetry(eventName);

        // With null properties, the event carries only its name.
        if (properties != null)
        {
            foreach (var property in properties)
            {
                eventTelemetry.Properties.Add(property);
            }
        }

        TelemetryClient.TrackEvent(eventTelemetry);
    }

    public void TrackTrace(string message, SeverityLevel severityLevel = SeverityLevel.Information)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        TraceTelemetry traceTelemetry = new TraceTelemetry(message, severityLevel);
        
        TelemetryClient.TrackTrace(traceTelemetry);
    }

    public void TrackDependency(string dependencyTypeName, string dependencyName, string data, DateTimeOffset startTime,
        TimeSpan duration, bool success)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        // Target and result code are sent as null. The caller's data, start time, duration and
        // success flag go in unchanged.
        var telemetry = new DependencyTelemetry(dependencyTypeName, null, dependencyName, data, startTime, duration,
            null, success);
        TelemetryClient.TrackDependency(telemetry);
    }

    public IOperationHolder<DependencyTelemetry> StartDependencyOperation(string data, string assemblyName,
        string operationName)
    {
        if (TelemetryClient == null)
        {
            return null;
        }

        // The holder must reach StopOperation (or be disposed) for the operation to be sent. Type
        // records the given assembly name and Data the caller's text.
        var operation = TelemetryClient.StartOperation<DependencyTelemetry>(operationName);
        operation.Telemetry.Data = data;
        operation.Telemetry.Type = assemblyName;
        operation.Telemetry.Context.Operation.Name = operationName;

        return operation;
    }

    public IOperationHolder<RequestTelemetry> StartRequestOperation(string operationName)
    {
        if (TelemetryClient == null)
        {
            return null;
        }

        var operation = TelemetryClient.StartOperation<RequestTelemetry>(operationName);
        operation.Telemetry.Context.Operation.Name = operationName;

        return operation;
    }

    public void StopOperation(IOperationHolder<DependencyTelemetry> operation)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        // Ignores a null holder, such as one obtained while no client existed.
        if (operation == null)
        {
            return;
        }

        TelemetryClient.StopOperation(operation);
    }

    public void StopOperation(IOperationHolder<RequestTelemetry> operation)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        TelemetryClient.StopOperation(operation);
    }

    public void TrackEvent(string key, IDictionary<string, string> properties = null,
        IDictionary<string, double> metrics = null)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        // Passes the caller's dictionaries straight through without copying or adding identity
        // fields.
        TelemetryClient.TrackEvent(key, properties, metrics);
    }

    public void TrackButtonClick(string buttonName, IDictionary<string, string> additionalProperties = null)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        // TryAdd keeps the first value per key. So "Button" always holds buttonName, and
        // caller-supplied ClientEmail or ClientName win over the identity source added below.
        Dictionary<string, string> properties = new Dictionary<string, string>
        {
            { "Button", buttonName }
        };

        if (additionalProperties != null)
        {
            foreach (var keyValuePair in additionalProperties)
            {
                properties.TryAdd(keyValuePair.Key, keyValuePair.Value);
            }
        }

        // Reads the identity object given to Initialize, so a null one there makes this throw.
        properties.TryAdd("ClientEmail", _clientAwareTelemetry.ClientEmail);
        properties.TryAdd("ClientName", _clientAwareTelemetry.ClientName);

        TelemetryClient.TrackEvent("ButtonClicked", properties);
    }

    /// <summary>
    /// Track custom event and serialize any object.
    /// If serialization fails with any exception, exception message just tracking and the event will be still tracked.
    /// </summary>
    /// <param name="key">Event name</param>
    /// <param name="data">The object which carries some properties</param>
    public void TrackEvent(string key, object data = null)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        Dictionary<string, string> dictionary = null;

        try
        {
            // Marking errors handled skips members that fail to serialize while the rest still
            // produce JSON, which is then flattened. For example, null data serializes to "null",
            // giving "_self"="null" and an empty-string key with an empty value.
            dictionary = JsonConvert.SerializeObject(data, new JsonSerializerSettings()
            {
                Error = (sender, args) =>
                {
                    args.ErrorContext.Handled = true; // this will prevent the exception from being thrown.
                }
            }).JsonToDictionary();
        }
        catch
        {
            // Reached when an exception still escapes serialization or flattening. The event is
            // sent anyway, with this single entry.
            dictionary = new Dictionary<string, string>();
            dictionary.TryAdd("error", "The event model cannot searilized");
        }

        TelemetryClient.TrackEvent(key, dictionary);
    }

    public void TrackException(Exception exception)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        var telemetry = new ExceptionTelemetry(exception);

        TelemetryClient.TrackException(telemetry);
    }

    public void TrackException(ExceptionTelemetry telemetry)
    {
        if (TelemetryClient == null)
        {
            return;
        }

        TelemetryClient.TrackException(telemetry);
    }

    public void Stop()
    {
        if (TelemetryClient == null)
        {
            return;
        }

        // Flush sends buffered items but keeps the client, so tracking calls still work after
        // Stop.
        TelemetryClient.Flush();
    }
}
