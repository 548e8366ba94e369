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
    private readonly string _pipeName;
    private readonly string _serverName;
    private readonly TimeSpan _reconnectionInterval;
    private readonly NewtonsoftJsonFormatter _formatter;
    private readonly object _gate = new();
    private PipeConnection<T>? _connection;
    private CancellationTokenSource? _cts;
    private Task? _readLoop;
    private volatile bool _isConnecting;
    private volatile bool _isDisposed;

    /// <param name="reconnectionInterval">The pause between two connection attempts in <see cref="ConnectAsync"/>.</param>
    public PipeClient(string pipeName, string serverName = ".", TimeSpan? reconnectionInterval = null, NewtonsoftJsonFormatter? formatter = null)
    {
        _pipeName = pipeName;
        _serverName = serverName;
        _reconnectionInterval = reconnectionInterval ?? TimeSpan.FromMilliseconds(100);
        _formatter = formatter ?? new NewtonsoftJsonFormatter();
    }

    public event EventHandler<ConnectionEventArgs<T>>? Connected;
    public event EventHandler<ConnectionEventArgs<T>>? Disconnected;
    public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;
    public event EventHandler<ExceptionEventArgs>? ExceptionOccurred;

    public bool IsConnected => _connection is not null;

    public bool IsConnecting => _isConnecting;

    /// <summary>
    /// Waits for the server, trying again after each reconnection interval, until it answers or
    /// <paramref name="ct"/> is cancelled. Once the client is disposed it stops trying and returns
    /// without a connection.
    /// </summary>
    public async Task ConnectAsync(CancellationToken ct = default)
    {
        if (IsConnected)
        {
            return;
        }

        _isConnecting = true;
        NamedPipeClientStream stream;
        try
        {
            while (true)
            {
                if (_isDisposed)
                {
                    return;
                }
                stream = new NamedPipeClientStream(_serverName, _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                try
                {
                    // One attempt: a timeout of 0 tries once and throws TimeoutException if no server is listening.
                    await stream.ConnectAsync(0, ct).ConfigureAwait(false);
                    break;
                }
                catch
                {
                    await stream.DisposeAsync().ConfigureAwait(false);
                    ct.ThrowIfCancellationRequested();
                }
                await Task.Delay(_reconnectionInterval, ct).ConfigureAwait(false);
            }
        }
        finally
        {
            _isConnecting = false;
        }

        var connection = new PipeConnection<T>(_pipeName, stream, _formatter);
        lock (_gate)
        {
            if (_isDisposed)
            {
                connection.Close();
                return;
            }
            var cts = new CancellationTokenSource();
            _connection = connection;
            _cts = cts;
            _readLoop = Task.Run(() => RunAsync(connection, cts.Token), CancellationToken.None);
        }
        // Raised before ConnectAsync returns, so what its handlers write goes out before the caller's messages.
        Connected?.Invoke(this, new ConnectionEventArgs<T>(connection));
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
        lock (_gate)
        {
            _isDisposed = true;
        }
        await DisconnectAsync().ConfigureAwait(false);
        GC.SuppressFinalize(this);
    }

    private async Task RunAsync(PipeConnection<T> connection, CancellationToken ct)
    {
        await connection.ReadLoopAsync(
            () => { },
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
