/*
 * Lists the URI parameter names treated as confidential; the list stays null when configuration
 * omits it.
 */
namespace ZENLELIX.Assistant.Settings
{
    public class HttpConfidentialClientLoggerSettings
    {
        public string[]? ConfidentialUriParameters { get; set; }
    }
}
