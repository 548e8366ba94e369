/*
 * Holds a configured proxy settings file name, and on each read joins it onto the base folder from
 * Paths.
 */
using System.IO;

namespace ZENLELIX.Assistant.Settings
{
    public class ApplicationFileNamesSettings
    {
        public string ProxySettingsFileName { get; set; } = string.Empty;
        public string ProxySettingsFilePath => Path.Combine(Paths.BasePath, ProxySettingsFileName);
    }
}
