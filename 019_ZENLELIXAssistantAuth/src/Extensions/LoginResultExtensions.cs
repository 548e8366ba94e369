/*
 * Reads one claim from a JWT string without checking its signature.
 */
using ZENLELIX.Assistant.Auth.PersonalAccessToken.Entities;
using FluentResults;
using IdentityModel.OidcClient;
using System.ComponentModel.DataAnnotations;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;

namespace ZENLELIX.Assistant.Auth.Extensions;

public static class LoginResultExtensions
{
    public static string GetClaimValue(this string idToken, string claimName)
    {
        if (string.IsNullOrEmpty(idToken))
        {
            return default;
        }
        // The token is only decoded. A malformed string throws, and null or empty returns null
        // before this point. When a claim type repeats, the first match wins, and a missing claim
        // yields null.
        var token = new JwtSecurityToken(idToken);
        var valueItem = token.Claims.FirstOrDefault(x => x.Type == claimName);
        return valueItem?.Value;
    }
}
