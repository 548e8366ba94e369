/*
 * Holds a pipe name and a client-connect wait value, which defaults to 20 when not configured.
 */
namespace ZENLELIX.Assistant.Settings
{
    public class IpcServerSettings
    {
        public string PipeName { get; set; } = string.Empty;
        public int WaitForClientConnectS { get; set; } = 20;
    }
}
