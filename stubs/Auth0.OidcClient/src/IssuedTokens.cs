// Stand-in for the Auth0.OidcClient package (a sign-in service), written for this project (own
// code, shaped by its callers): the tokens this stand-in issues in place of a sign-in service. The
// identity token is an unsigned JWT for the local account; the refresh tokens issued are kept in a
// file, so a refresh after the program restarts still finds them.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text.Json;

using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;

namespace Auth0.OidcClient;

/// <summary>One set of tokens issued for the local account.</summary>
internal sealed record IssuedTokens(string IdentityToken, string AccessToken, string RefreshToken)
{
    private static readonly string IssuedRefreshTokensPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Auth0.OidcClient.StandIn", "refresh-tokens.txt");

    private static readonly object Gate = new();

    /// <summary>A fresh random value, for codes and tokens.</summary>
    public static string NewValue() => Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));

    /// <summary>
    /// New tokens whose identity token names the local account (sub, name, and an email formed from
    /// the account and machine names); the refresh token is recorded as issued.
    /// </summary>
    public static IssuedTokens Issue()
    {
        var userName = Environment.UserName;
        var header = new { alg = "none", typ = "JWT" };
        var claims = new
        {
            sub = $"local|{userName}",
            name = userName,
            email = $"{userName}@{Environment.MachineName}".ToLowerInvariant(),
        };
        var identityToken = $"{Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(header))}.{Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(claims))}.";

        var refreshToken = NewValue();
        lock (Gate)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(IssuedRefreshTokensPath)!);
            File.AppendAllLines(IssuedRefreshTokensPath, [refreshToken]);
        }
        return new IssuedTokens(identityToken, NewValue(), refreshToken);
    }

    /// <summary>Takes an issued refresh token out of the record; false for one this stand-in did not issue (or that was used).</summary>
    public static bool Redeem(string refreshToken)
    {
        lock (Gate)
        {
            var issued = File.Exists(IssuedRefreshTokensPath) ? File.ReadAllLines(IssuedRefreshTokensPath).ToList() : [];
            if (!issued.Remove(refreshToken))
            {
                return false;
            }
            File.WriteAllLines(IssuedRefreshTokensPath, issued);
            return true;
        }
    }
}

/// <summary>A successful login carrying issued tokens (the base class's setters are internal to its package).</summary>
internal sealed class IssuedLoginResult(IssuedTokens tokens) : LoginResult
{
    public override string IdentityToken => tokens.IdentityToken;

    public override string AccessToken => tokens.AccessToken;

    public override string RefreshToken => tokens.RefreshToken;
}

/// <summary>A successful refresh carrying issued tokens.</summary>
internal sealed class IssuedRefreshTokenResult(IssuedTokens tokens) : RefreshTokenResult
{
    public override string IdentityToken => tokens.IdentityToken;

    public override string AccessToken => tokens.AccessToken;

    public override string RefreshToken => tokens.RefreshToken;
}
