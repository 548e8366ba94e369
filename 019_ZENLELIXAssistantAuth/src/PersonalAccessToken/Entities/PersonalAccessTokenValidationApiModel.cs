/*
 * The JSON body of the token validation response. Only contactName is read, and an empty value
 * means rejected.
 */
using System.Text.Json.Serialization;

namespace ZENLELIX.Assistant.Auth.PersonalAccessToken.Entities;

public class PersonalAccessTokenValidationApiModel
{
    [JsonPropertyName("contactName")]
    public string ContactName { get; set; }
}
