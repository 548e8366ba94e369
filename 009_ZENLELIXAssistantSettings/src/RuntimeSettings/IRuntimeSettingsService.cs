namespace ZENLELIX.Assistant.RuntimeSettings
{
    /// <summary>
    /// Settings the Assistant keeps between runs, as opposed to the configuration bound at start.
    /// </summary>
    public interface IRuntimeSettingsService
    {
        /// <summary>
        /// Whether the user has granted the elevation needed to change the hosts file.
        /// </summary>
        bool HasUacRights { get; set; }

        /// <summary>
        /// The selected theme, as the integer value of the UI's theme type.
        /// </summary>
        int ThemeType { get; set; }
    }
}
