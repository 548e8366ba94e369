/*
 * Wraps an HttpListener that receives a single browser callback on a local address and then
 * redirects that browser elsewhere. The call order is StartCapturing, then CaptureAsync, which
 * waits for one request and keeps its context, then RedirectAsync, which answers that stored
 * context. Dispose aborts the listener and forgets the context; it runs on cancellation, on a
 * capture error, and when the owner is done.
 */
using ZENLELIX.Assistant.Auth.Exceptions;
using ZENLELIX.Assistant.Auth.Interfaces;

using ZENLELIX.Core.Infrastructure.FluentResults;

using FluentResults;

using Microsoft.Extensions.Logging;

using System.Net;

namespace ZENLELIX.Assistant.Auth.Services;

internal class LoopbackListener : ILoopbackListener
{
    private HttpListener? _httpListener;
    private HttpListenerContext? _context;

    private readonly ILogger<LoopbackListener> _logger;
    private readonly IResultProvider _resultProvider;

    public LoopbackListener(IResultProvider resultProvider, ILogger<LoopbackListener> logger)
    {

        _resultProvider = resultProvider;
        _logger = logger;
    }

    public Result StartCapturing(string listenUri) => _resultProvider.Try(() =>
    {
        _logger.LogTrace("Aborting existing listner. Exists: {isNull}", _httpListener != null);

        // Any earlier listener is aborted first, so repeated calls leave only one active prefix.
        _httpListener?.Abort();

        _logger.LogTrace("Creating listner.");

        _httpListener = new HttpListener();
        if (!listenUri.EndsWith('/'))
        {
            listenUri += '/';
        }

        _httpListener.Prefixes.Add(listenUri);
        _httpListener.Start();

        _logger.LogTrace("Listener started at {uri}", listenUri);

    }, "FailedToStartListener", $"Could not start http listener at {listenUri}");


    public async Task<Result<Uri>> CaptureAsync(string listenUri, CancellationToken ct)
    {
        // Cancelling disposes the listener, which makes the pending GetContextAsync throw; the
        // catch below then returns a failed result.
        using var r = ct.Register(() =>
        {
            _logger.LogError("Cancelling capturing listener context {uri}", listenUri);

            Dispose();
        });

        try
        {

            if (_httpListener is null)
            {
                throw new ListenerNotInitializedException();
            }

            _logger.LogTrace("Start waiting for listener context at {uri}", listenUri);

            // The context is stored because RedirectAsync must answer this same request later.
            _context = await _httpListener.GetContextAsync();

            _logger.LogTrace("Got listener context from {uri}", listenUri);

            return Result.Ok(_context.Request.Url);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Could not get listener context from {uri}", listenUri);
            Dispose();
            return Result.Fail($"Could not capture request at {listenUri}");
        }
    }

    public Task<Result> RedirectAsync(string redirectUri) => _resultProvider.TryAsync(async () =>
    {
        _logger.LogTrace("Redirecting to {uri}", redirectUri);

        // Both fields are cleared by Dispose, so a redirect after cancellation or after a capture
        // error fails with ListenerNotInitializedException.
        if (_context is null || _httpListener is null) 
        {
            throw new ListenerNotInitializedException();
        }

        _context.Response.Redirect(redirectUri);
        _context.Response.Close();
        // The task completes only after a 200 ms pause that follows closing the response.
        await Task.Delay(200);
    }, "FailedToRedirect", $"Could not redirect to {redirectUri}");

    public void Dispose()
    {
        // Null-conditional calls and nulling the fields let Dispose run more than once, as it does
        // when cancellation and the catch block both trigger it.
        _httpListener?.Abort();
        _httpListener?.Close();
        _httpListener = null;
        _context = null;
    }
}
