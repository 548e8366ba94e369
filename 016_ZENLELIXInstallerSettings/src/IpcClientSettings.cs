namespace ZENLELIX.Installer.Settings
{
    /// <summary>
    /// Not registered by AddZenlelixInstallerSettings, so binding it is left to the host.
    /// </summary>
    public class IpcClientSettings
    {
        public string PipeName { get; set; } = string.Empty;
        public int ReconnectIntervalMs { get; set; }
    }
}
