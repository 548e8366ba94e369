using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;

namespace ZENLELIX.Core.Infrastructure.Monitoring;

/// <summary>
/// Process-wide singleton holding the client name and identifier that the telemetry initializer
/// stamps on outgoing items. Both values default to the OS user name and "user/machine".
/// </summary>
public class ClientAwareTelemetry : IClientAwareTelemetry
{
    private static ClientAwareTelemetry _instance;

    public string ClientEmail { get; private set; } = $"{Environment.UserName}/{Environment.MachineName}";

    public string ClientName { get; private set; } = Environment.UserName;

    private ClientAwareTelemetry()
    {
    }

    public static ClientAwareTelemetry Instance => _instance ??= new ClientAwareTelemetry();

    public void SetClient(string clientName, string clientEmail)
    {
        // Each argument falls back on its own. For example, SetClient("", "a@b") keeps the OS user
        // name but stores "a@b".
        ClientName = string.IsNullOrEmpty(clientName) ? Environment.UserName : clientName;
        ClientEmail = string.IsNullOrEmpty(clientEmail)
            ? Environment.UserName + "/" + Environment.MachineName
            : clientEmail;
    }

    public void SetEnvironmentClient()
    {
        ClientName = Environment.UserName;
        ClientEmail = Environment.UserName + "/" + Environment.MachineName;
    }
}
