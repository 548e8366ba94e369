/*
 * Keeps the single set of startup parameters taken from a custom URI and hands it back only to a
 * caller asking for the same product name and version.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using ZENLELIX.Assistant.UI.Services.Entities;

namespace ZENLELIX.Assistant.UI.Services;

internal class CustomUriStartupParametersService : ICustomUriStartupParametersService
{
    private CustomUriStartupParameters _parameters;
    private bool _hasStartupParameters;

    public void SetParameters(CustomUriStartupParameters customUriStartupParameters)
    {
        _parameters = customUriStartupParameters;
        _hasStartupParameters = true;
    }
    /// <summary>
    /// Name and version must both match with ordinal, case-sensitive equality: stored "2.1" matches
    /// a request for "2.1" but not "2.10". A later SetParameters call replaces the stored set.
    /// </summary>
    public bool TryGetParameters(string productName, string productVersion, [NotNullWhen(true)] out CustomUriStartupParameters customUriStartupParameters)
    {
        if (_hasStartupParameters
            && _parameters?.ProductName == productName
            && _parameters?.ProductVersion == productVersion)
        {
            customUriStartupParameters = _parameters;
            return true;
        }

        customUriStartupParameters = null;
        return false;
    }
}
