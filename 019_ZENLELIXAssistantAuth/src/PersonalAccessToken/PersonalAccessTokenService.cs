/*
 * Manages a personal access token held in a user-scoped environment variable and validates it
 * against a remote endpoint. The read, set, and remove calls each wrap one environment access in
 * resultProvider.Try with their own error code. Validation sends the token as the pat query
 * parameter on a GET to the typed client's base address. It reads contactName from the JSON reply
 * and records the token in a static field that request handlers read. The injected client carries
 * the retry policy and confidential logging from its registration.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using ZENLELIX.Assistant.Auth.Exceptions;
using ZENLELIX.Assistant.Auth.PersonalAccessToken.Entities;
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Core.Infrastructure.FluentResults;
using FluentResults;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ZENLELIX.Assistant.Auth.PersonalAccessToken
{
    /// <summary>
    /// All three environment methods use the same variable name and the User target, so they act on
    /// one stored value.
    /// </summary>
    class PersonalAccessTokenService : IPersonalAccessTokenService
    {
        private readonly HttpClient httpClient;
        private readonly IOptions<PersonalAccessTokenSettings> personalAccessTokenSettings;
        private readonly IResultProvider resultProvider;
        private readonly ILogger<PersonalAccessTokenService> logger;
        /// <summary>
        /// Matches the parameter name the request handler uses on every call once a token has been
        /// validated.
        /// </summary>
        private const string PAT_QUERY_PARAMETER_NAME = "pat";
        public PersonalAccessTokenService(HttpClient httpClient, IOptions<PersonalAccessTokenSettings> personalAccessTokenSettings, IResultProvider resultProvider, ILogger<PersonalAccessTokenService> logger)
        {
            this.httpClient = httpClient;
            this.personalAccessTokenSettings = personalAccessTokenSettings;
            this.resultProvider = resultProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Shared by every instance: the service is a typed HTTP client, so the handlers that read
        /// the token get other instances than the one that validated it.
        /// </summary>
        public string ValidatedPat { get => validatedPat; private set => validatedPat = value; }
        /// <summary>
        /// Written only by GetUserNameByPersonalAccessToken: set on success and cleared when the
        /// contact name is missing. Exceptions thrown by the HTTP call leave the previous value in
        /// place.
        /// </summary>
        private static string validatedPat;
        /// <summary>
        /// Try wraps the read. Bind then turns a successful read of an unset variable into a
        /// failure.
        /// </summary>
        public Result<string> ReadPersonalAccessToken() => resultProvider.Try(() => Environment.GetEnvironmentVariable(personalAccessTokenSettings.Value.EnvironmentVairableName, EnvironmentVariableTarget.User), "CouldNotReadPat", "Could not read Personal Access token")
                                                                        .Bind(pat =>
                                                                        {
                                                                            // Only a non-empty value counts as a token. A null
                                                                            // or empty value logs at trace level and fails, so
                                                                            // callers see one failure for both cases.
                                                                            if (!string.IsNullOrEmpty(pat))
                                                                            {
                                                                                return Result.Ok(pat);
                                                                            }
                                                                            logger.LogTrace("Personal access token not set");
                                                                            return Result.Fail<string>(pat);
                                                                        });
        /// <summary>
        /// Setting the variable to null deletes it. ValidatedPat is not touched, so a validated
        /// token stays in use for requests until validation runs again.
        /// </summary>
        public Result RemovePersonalAccessToken() => resultProvider.Try(() => Environment.SetEnvironmentVariable(personalAccessTokenSettings.Value.EnvironmentVairableName, null, EnvironmentVariableTarget.User), "CouldNotRemovePat", "Could not remove Personal Access token");

        /// <summary>
        /// The value is stored without validation. A null or empty value deletes the variable
        /// instead of storing it.
        /// </summary>
        public Result SetPersonalAccessToken(string value) => resultProvider.Try(() => Environment.SetEnvironmentVariable(personalAccessTokenSettings.Value.EnvironmentVairableName, value, EnvironmentVariableTarget.User), "CouldNotSetPat", "Could not set Personal Access token");

        public Task<Result<string>> GetUserNameByPersonalAccessToken(string value, CancellationToken ct = default) => resultProvider.TryAsync(async () =>
                                                                                                                                         {
                                                                                                                                             // Builds the URL from the base address: a base of
                                                                                                                                             // /validate becomes /validate?pat=value, with the
                                                                                                                                             // value URL-encoded.
                                                                                                                                             var queryString = QueryHelpers.AddQueryString(httpClient.BaseAddress.AbsoluteUri, new Dictionary<string, string>
                                                                                                                                                                                                                                   {
                                                                                                                                                                                                                                       [PAT_QUERY_PARAMETER_NAME] = value
                                                                                                                                                                                                                                   });
                                                                                                                                             // GetFromJsonAsync throws on a non-success status
                                                                                                                                             // code, and that exception reaches TryAsync without
                                                                                                                                             // changing ValidatedPat.
                                                                                                                                             var response = await httpClient.GetFromJsonAsync<PersonalAccessTokenValidationApiModel>(queryString, ct);
                                                                                                                                             // A JSON null body or a missing or empty contactName
                                                                                                                                             // means the token is rejected.
                                                                                                                                             if (response == null || string.IsNullOrEmpty(response.ContactName))
                                                                                                                                             {
                                                                                                                                                 // Cleared before throwing, so handlers stop sending
                                                                                                                                                 // a token that has just failed.
                                                                                                                                                 ValidatedPat = null;
                                                                                                                                                 throw new UnauthorizedPersonalAccessTokenException();
                                                                                                                                             }
                                                                                                                                             // Stored only after a non-empty contact name, which
                                                                                                                                             // is then returned as the user name.
                                                                                                                                             ValidatedPat = value;
                                                                                                                                             return response.ContactName;
                                                                                                                                         }, "CouldNotValidatePat", "Could not validate Personal Access token");
    }
}
