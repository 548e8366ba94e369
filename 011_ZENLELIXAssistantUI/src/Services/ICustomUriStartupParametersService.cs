/*
 * Stores startup parameters taken from a custom URI and looks them up by product name and version.
 * When TryGetParameters returns true, its out value is non-null.
 */
using ZENLELIX.Assistant.UI.Services.Entities;
using System.Diagnostics.CodeAnalysis;

namespace ZENLELIX.Assistant.UI.Services
{
    public interface ICustomUriStartupParametersService
    {
        bool TryGetParameters(string productName, string productVersion, [NotNullWhen(true)] out CustomUriStartupParameters? customUriStartupParameters);
        void SetParameters(CustomUriStartupParameters customUriStartupParameters);
    }
}
