/*
 * Declares sign-in, sign-out, and silent token refresh with FluentResults wrappers, plus the
 * current token and user properties that the request handlers read.
 */
using FluentResults;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using Result = FluentResults.Result;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Auth.Interfaces;

public interface IAuthenticationService
{
    Task<Result<LoginResult>> LoginAsync(CancellationToken ct = default);
    Task<Result> LogoutAsync(CancellationToken ct = default);
    Task<Result<RefreshTokenResult>> LoginSilentAsync(CancellationToken ct = default);
    string AccessToken { get; }
    string IdToken { get; }
    string UserName { get; }
    string UserEmail { get; }
}
