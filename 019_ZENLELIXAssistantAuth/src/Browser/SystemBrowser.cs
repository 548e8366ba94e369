/*
 * Runs the browser step of an OIDC sign-in or sign-out for OidcClient. It starts the loopback
 * listener, opens the system browser at the start URL, waits for one redirect, and maps the
 * captured URI to a BrowserResult. An optional proxy is passed to the browser launcher. An
 * optional listener prefix replaces the options' EndUrl as the address to listen on.
 */
using ZENLELIX.Assistant.Auth.Interfaces;
using FluentResults;
using IdentityModel.OidcClient.Browser;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Auth.Browser
{
    public class SystemBrowser : IBrowser
    {
        private readonly ILoopbackListener listener;
        private readonly ISystemBrowserFactory systemBrowserFactory;
        private readonly Uri proxyUrl;

        public string ListenerUrl { get; }
        public SystemBrowser(ILoopbackListener listener, ISystemBrowserFactory systemBrowserFactory, Uri proxyUri = default, string loopbackListenerPrefix = default)
        {
            this.listener = listener;
            this.systemBrowserFactory = systemBrowserFactory;
            this.proxyUrl = proxyUri;
            ListenerUrl = loopbackListenerPrefix;
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options,
                                                     CancellationToken cancellationToken)
        {
            var browserResult = new BrowserResult();
            // Capturing starts before the browser opens, so a fast redirect is not missed. Both
            // listener calls use the same address: the prefix when set, otherwise EndUrl.
            listener.StartCapturing(ListenerUrl ?? options.EndUrl);
            systemBrowserFactory.StartSystemBrowser(options.StartUrl, proxyUrl);

            var listenerResult = await listener.CaptureAsync(ListenerUrl ?? options.EndUrl, cancellationToken);
            if (!listenerResult.IsSuccess)
            {
                // Any failed capture is reported as Timeout, whatever its cause.
                browserResult.ResultType = BrowserResultType.Timeout;
                return browserResult;
            }
            browserResult.Response = listenerResult.Value.AbsoluteUri;

            // Success needs a query that begins with code, as in /?code=abc&state=x. For a logout
            // start URL, the captured AbsoluteUri must instead equal the listen address exactly.
            // Anything else is UnknownError.
            if (listenerResult.Value != default && ((listenerResult.Value.AbsoluteUri.Contains("?code") || (options.StartUrl.Contains("/logout") && listenerResult.Value.AbsoluteUri == (ListenerUrl ?? options.EndUrl)))))
            {
                browserResult.ResultType = BrowserResultType.Success;
            }
            else
            {
                browserResult.ResultType = BrowserResultType.UnknownError;
            }

            return browserResult;
        }
    }
}
