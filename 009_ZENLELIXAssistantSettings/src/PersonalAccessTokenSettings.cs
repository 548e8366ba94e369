/*
 * Holds an optional environment variable name, which stays null when configuration leaves it out.
 */
namespace ZENLELIX.Assistant.Settings
{
    public class PersonalAccessTokenSettings
    {
        public string? EnvironmentVairableName { get; set; }
    }
}
