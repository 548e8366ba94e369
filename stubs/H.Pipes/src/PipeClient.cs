// Stand-in for the H.Pipes package, written for this project (own code, shaped by its callers).
using System.IO.Pipes;

using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes;

/// <summary>
/// Named pipe client. <see cref="Disconnected"/> is raised only when the server side goes away,
/// not after <see cref="DisconnectAsync"/> or <see cref="DisposeAsync"/>.
/// </summary>
public class PipeClient<T> : IAsyncDisposable
{
    private const int ConnectTimeoutMs = 5000;

    private readonly string _pipeName;
    private readonly string _serverName;
    private readonly IFormatter _formatter;
    private readonly object _gate = new();
    private PipeConnection<T>? _connection;
    private CancellationTokenSource? _cts;
    private Task? _readLoop;
    private volatile bool _isConnecting;

    /// <param name="reconnectionInterval">Accepted for signature compatibility; this stand-in does not reconnect on its own.</param>
    public PipeClient(string pipeName, string serverName = ".", TimeSpan? reconnectionInterval = null, IFormatter? formatter = null)
    {
        _pipeName = pipeName;
        _serverName = serverName;
        _formatter = formatter ?? new NewtonsoftJsonFormatter();
    }

    public event EventHandler<ConnectionEventArgs<T>>? Connected;
    public event EventHandler<ConnectionEventArgs<T>>? Disconnected;
    public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;
    public event EventHandler<ExceptionEventArgs>? ExceptionOccurred;

    public bool IsConnected => _connection is not null;

    public bool IsConnecting => _isConnecting;

    /// <summary>Connects once; throws (e.g. <see cref="TimeoutException"/>) if no server answers within a few seconds.</summary>
    public async Task ConnectAsync(CancellationToken ct = default)
    {
        if (IsConnected)
        {
            return;
        }

        _isConnecting = true;
        var stream = new NamedPipeClientStream(_serverName, _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        try
        {
            await stream.ConnectAsync(ConnectTimeoutMs, ct).ConfigureAwait(false);
        }
        catch
        {
            await stream.DisposeAsync().ConfigureAwait(false);
            throw;
        }
        finally
        {
            _isConnecting = false;
        }

        var connection = new PipeConnection<T>(_pipeName, stream, _formatter);
        var cts = new CancellationTokenSource();
        lock (_gate)
        {
            _connection = connection;
            _cts = cts;
            _readLoop = Task.Run(() => RunAsync(connection, cts.Token), CancellationToken.None);
        }
    }

    public async Task DisconnectAsync(CancellationToken ct = default)
    {
        PipeConnection<T>? connection;
        CancellationTokenSource? cts;
        Task? readLoop;
        lock (_gate)
        {
            (connection, cts, readLoop) = (_connection, _cts, _readLoop);
            (_connection, _cts, _readLoop) = (null, null, null);
        }
        if (connection is null)
        {
            return;
        }

        cts!.Cancel();
        connection.Close();
        try
        {
            await readLoop!.WaitAsync(ct).ConfigureAwait(false);
        }
        finally
        {
            cts.Dispose();
        }
    }

    public async Task WriteAsync(T value, CancellationToken ct = default)
    {
        var connection = _connection ?? throw new InvalidOperationException("The pipe client is not connected.");
        await connection.WriteAsync(value, ct).ConfigureAwait(false);
    }

    public async ValueTask DisposeAsync()
    {
        await DisconnectAsync().ConfigureAwait(false);
        GC.SuppressFinalize(this);
    }

    private async Task RunAsync(PipeConnection<T> connection, CancellationToken ct)
    {
        await connection.ReadLoopAsync(
            () => Connected?.Invoke(this, new ConnectionEventArgs<T>(connection)),
            message => MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(connection, message)),
            e => ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(e)),
            ct).ConfigureAwait(false);

        CancellationTokenSource? cts;
        lock (_gate)
        {
            if (_connection != connection)
            {
                return; // the owner disconnected on purpose: no event
            }
            cts = _cts;
            (_connection, _cts, _readLoop) = (null, null, null);
        }
        cts?.Dispose();
        connection.Close();
        Disconnected?.Invoke(this, new ConnectionEventArgs<T>(connection));
    }
}
