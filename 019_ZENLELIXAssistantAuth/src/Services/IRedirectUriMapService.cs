/*
 * Declares an attempt to map one address to another, returning success.
 */
using System.IO.Pipes;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Auth.Services;

public interface IRedirectUriMapService
{
    Task<bool> TryConfigureRedirectUriMapAsync(string mapFromAddress, string mapToAddress);
}
