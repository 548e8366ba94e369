using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ZENLELIX.Tests.Support;

/// <summary>
/// A loopback HTTP server on a free port: serves <see cref="Files"/> by path, answers other paths
/// through <see cref="Answer"/> (404 when unset) and keeps every request it saw.
/// </summary>
public sealed class LocalHttpServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public Dictionary<string, byte[]> Files { get; } = new();

    public bool SendChunked { get; set; }

    /// <summary>
    /// Pause between the 16 KB slices of a file, to keep a download running for a while.
    /// </summary>
    public TimeSpan SliceDelay { get; set; }

    /// <summary>
    /// Status code and JSON body for a request outside <see cref="Files"/>.
    /// </summary>
    public Func<HttpListenerRequest, (int Status, string Body)>? Answer { get; set; }

    public ConcurrentQueue<Uri> Requests { get; } = new();

    public string BaseUri { get; }

    public LocalHttpServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        BaseUri = $"http://localhost:{port}/";
        _listener.Prefixes.Add(BaseUri);
        _listener.Start();
        _ = ServeAsync();
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            var request = context.Request;
            Requests.Enqueue(request.Url!);
            var response = context.Response;
            try
            {
                if (Files.TryGetValue(request.Url!.AbsolutePath, out var body))
                {
                    response.SendChunked = SendChunked;
                    if (!SendChunked)
                    {
                        response.ContentLength64 = body.Length;
                    }
                    // Written in slices so the client sees the download progress.
                    for (var offset = 0; offset < body.Length; offset += 16384)
                    {
                        await response.OutputStream.WriteAsync(body.AsMemory(offset, Math.Min(16384, body.Length - offset)));
                        await response.OutputStream.FlushAsync();
                        await Task.Delay(SliceDelay);
                    }
                }
                else if (Answer != null)
                {
                    var (status, json) = Answer(request);
                    response.StatusCode = status;
                    response.ContentType = "application/json";
                    await response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(json));
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }
    }

    public void Dispose() => _listener.Close();
}
