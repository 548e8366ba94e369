/*
 * A message handler that appends the current access token to each outgoing request URL as the
 * query parameter at.
 */
using ZENLELIX.Assistant.Auth.Interfaces;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;

namespace ZENLELIX.Assistant.Auth.Handlers;

public class AccessTokenParameterClientHandler : DelegatingHandler
{
    private readonly IAuthenticationService authenticationService;

    public AccessTokenParameterClientHandler(IAuthenticationService _authenticationService)
    {
        authenticationService = _authenticationService;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        if (!string.IsNullOrEmpty(authenticationService.AccessToken))
        {
            // AddQueryString URL-encodes the token and keeps existing parameters, so /items?page=2
            // becomes /items?page=2&at=token. A null or empty token leaves the URL unchanged.
            request.RequestUri = new System.Uri(QueryHelpers.AddQueryString(request.RequestUri.AbsoluteUri, new Dictionary<string, string>
            {
                ["at"] = authenticationService.AccessToken
            }));
        }
        return await base.SendAsync(request, cancellationToken);

    }
}
