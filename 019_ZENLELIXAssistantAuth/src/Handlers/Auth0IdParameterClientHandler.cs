/*
 * A message handler that appends the signed-in user's subject claim, read from the ID token, to
 * each outgoing request URL as the query parameter m.
 */
using ZENLELIX.Assistant.Auth.Extensions;
using ZENLELIX.Assistant.Auth.Interfaces;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;

namespace ZENLELIX.Assistant.Auth.Handlers;

public class Auth0IdParameterClientHandler : DelegatingHandler
{
    private readonly IAuthenticationService authenticationService;

    public Auth0IdParameterClientHandler(IAuthenticationService _authenticationService)
    {
        authenticationService = _authenticationService;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The ID token is decoded again on every request. GetClaimValue returns null for a missing
        // token or a missing sub claim, and then the request goes out unchanged.
        var oid = authenticationService.IdToken.GetClaimValue("sub");
        if (oid != null)
        {
            request.RequestUri = new System.Uri(QueryHelpers.AddQueryString(request.RequestUri.AbsoluteUri, new Dictionary<string, string>
            {
                ["m"] = oid
            }));
        }
        return await base.SendAsync(request, cancellationToken);
    }
}
