using System.Net;
using System.Net.Sockets;

namespace ZENLELIX.Tests.Support;

/// <summary>
/// Serves fixed bytes under any path on a free loopback port; 404 for paths outside <see cref="Files"/>.
/// </summary>
public sealed class LocalHttpServer : IDisposable
{
    private readonly HttpListener _listener = new();

    public Dictionary<string, byte[]> Files { get; } = new();

    public bool SendChunked { get; set; }

    public int Requests { get; private set; }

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

            Requests++;
            var response = context.Response;
            if (Files.TryGetValue(context.Request.Url!.AbsolutePath, out var body))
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
                }
            }
            else
            {
                response.StatusCode = 404;
            }
            response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
