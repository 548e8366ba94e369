/*
 * Maps the upgrade feed JSON: nullable single Release and PreRelease entries plus a Development
 * list, each holding a download link and version string that default to empty.
 */
using System.Text.Json.Serialization;

namespace ZENLELIX.Assistant.AutoUpgrade.Entities;

internal class AutoUpgradeConfigApiModel
{
    public class Release
    {
        public string DownloadLink { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
    }

    [JsonPropertyName("Release")]
    public Release? LatestRelease { get; set; }

    [JsonPropertyName("PreRelease")]
    public Release? LatestPreRelease { get; set; }

    [JsonPropertyName("Development")]
    public List<Release> DevelopmentReleases { get; set; } = [];
}
