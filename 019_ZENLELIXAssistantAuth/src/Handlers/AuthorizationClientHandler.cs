/*
 * A message handler that sends the access token as a Bearer header and retries once after a silent
 * login when the server answers 401.
 */
using ZENLELIX.Assistant.Auth.Interfaces;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Auth.Handlers;

public class AuthorizationClientHandler : DelegatingHandler
{
    private readonly IAuthenticationService authenticationService;

    public AuthorizationClientHandler(IAuthenticationService _authenticationService)
    {
        authenticationService = _authenticationService;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authenticationService.AccessToken);

        var response = await base.SendAsync(request, cancellationToken);
        // On 401 it refreshes through LoginSilentAsync and rereads AccessToken. It disposes the
        // first response and sends the same request again. A second 401 is returned as is, so
        // there is no retry loop.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            await authenticationService.LoginSilentAsync();
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authenticationService.AccessToken);
            response.Dispose();
            response = await base.SendAsync(request, cancellationToken);
        }
        return response;
    }
}
