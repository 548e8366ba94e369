/*
 * Declares writing, reading, and clearing one stored refresh token, each returning a Result.
 */
using System.Threading.Tasks;
using FluentResults;

namespace ZENLELIX.Assistant.Auth.Interfaces;

public interface IRefreshTokenStorage
{
    Task<Result> WriteAsync(string refreshToken);
    Task<Result<string>> ReadAsync();
    Task<Result> ClearAsync();
}
