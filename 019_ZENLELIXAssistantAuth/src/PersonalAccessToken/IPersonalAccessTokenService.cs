/*
 * Declares storing, reading, and removing a personal access token. It also checks a token remotely
 * to get the user name and exposes the last validated token for request handlers.
 */
using FluentResults;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Auth.PersonalAccessToken
{
    public interface IPersonalAccessTokenService
    {
        Result SetPersonalAccessToken(string value);
        Result RemovePersonalAccessToken();
        Result<string> ReadPersonalAccessToken();
        Task<Result<string>> GetUserNameByPersonalAccessToken(string value, CancellationToken ct = default);
        string ValidatedPat { get; }
    }
}
