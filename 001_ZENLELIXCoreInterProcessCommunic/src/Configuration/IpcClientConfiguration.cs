/*
 * Client settings: pipe name, reconnect delay in milliseconds, and the automatic reconnect switch.
 */
namespace ZENLELIX.Core.InterProcessCommunication.Configuration;

public class IpcClientConfiguration
{
    public string PipeName { get; set; } = "default-pipe";
    public int ReconnectIntervalMs = 500;//ms
    public bool AutoReconnect { get; set; } = true;
}
