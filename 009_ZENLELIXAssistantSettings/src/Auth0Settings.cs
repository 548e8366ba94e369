/*
 * Carries the domain, client id, scopes and audience strings bound from the Auth0Settings section;
 * each one stays empty when unset.
 */
namespace ZENLELIX.Assistant.Settings
{
    public class Auth0Settings
    {
        public string Domain { get; set; } = string.Empty;
        public string ClientId { get; set; } = string.Empty;
        public string Scopes { get; set; } = string.Empty;
        public string Audience { get; set; } = string.Empty;
    }
}
