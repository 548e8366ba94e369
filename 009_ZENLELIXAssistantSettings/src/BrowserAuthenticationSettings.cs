/*
 * Holds the local port pool, the redirect targets for login and logout outcomes, and a list that
 * maps claim names to parameter names for the success redirect.
 */
using System;
using System.Collections.Generic;

namespace ZENLELIX.Assistant.Settings
{
    public class BrowserAuthenticationSettings
    {
        /// <summary>
        /// Defaults to an empty array rather than null, so an unconfigured pool can be enumerated
        /// without a null check.
        /// </summary>
        public int[] PortPool { get; set; } = Array.Empty<int>();
        public string RedirectUriSuccess { get; set; } = string.Empty;
        public string RedirectUriFailed { get; set; } = string.Empty;
        public string RedirectUriLogoutSuccess { get; set; } = string.Empty;
        public string RedirectUriLogoutFailed { get; set; } = string.Empty;
        public List<ClaimParameterMap> RedirectUriSuccessParameters { get; set; } = new List<ClaimParameterMap>();
    }

    /// <summary>
    /// Pairs one claim name with the parameter name it is copied to.
    /// </summary>
    public class ClaimParameterMap
    {
        public string ClaimName { get; set; } = string.Empty;
        public string ParameterName { get; set; } = string.Empty;
    }
}
