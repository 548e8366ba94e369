/*
 * A message handler that appends the last validated personal access token to each outgoing request
 * URL as the query parameter pat.
 */
using ZENLELIX.Assistant.Auth.PersonalAccessToken;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;

namespace ZENLELIX.Assistant.Auth.Handlers;

public class PersonalAccessTokenParameterClientHandler : DelegatingHandler
{
    private readonly IPersonalAccessTokenService personalAccessTokenService;

    public PersonalAccessTokenParameterClientHandler(IPersonalAccessTokenService personalAccessTokenService)
    {
        this.personalAccessTokenService = personalAccessTokenService;
    }
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // ValidatedPat is shared by all service instances. It is set by the last successful
        // validation and cleared by a rejected one. While it is null, requests pass through
        // untouched.
        if(personalAccessTokenService.ValidatedPat != null)
        {
            request.RequestUri = new System.Uri(QueryHelpers.AddQueryString(request.RequestUri.AbsoluteUri, new Dictionary<string, string>
            {
                ["pat"] = personalAccessTokenService.ValidatedPat
            }));
        }
        return await base.SendAsync(request, cancellationToken);
    }
}
