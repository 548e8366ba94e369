/*
 * Contract for telemetry that holds a client name and email, set through SetClient or
 * SetEnvironmentClient.
 */
namespace ZENLELIX.Core.Infrastructure.Monitoring.Definitions
{
    public interface IClientAwareTelemetry
    {
        string ClientEmail { get; }
        string ClientName { get; }
        void SetClient(string clientName, string clientEmail);
        void SetEnvironmentClient();
    }
}
