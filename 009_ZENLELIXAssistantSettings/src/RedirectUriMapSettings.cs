/*
 * Holds a loopback base address that comes prefilled with a default, and a custom redirect URI
 * that is empty by default.
 */
namespace ZENLELIX.Assistant.Settings
{
    public class RedirectUriMapSettings
    {
        public string LocalhostAddress { get; set; } = "http://127.0.0.1";
        public string CustomRedirectUri { get; set; } = string.Empty;
    }
}
