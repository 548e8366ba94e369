/*
 * Declares a listener that starts on a URI, then awaits one captured redirect URI and can
 * redirect.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FluentResults;

namespace ZENLELIX.Assistant.Auth.Interfaces;

public interface ILoopbackListener : IDisposable
{
    Result StartCapturing(string listenUri);
    Task<Result<Uri>> CaptureAsync(string listenUri, CancellationToken ct);
    Task<Result> RedirectAsync(string redirectUri);
}
