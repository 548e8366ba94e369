// Stand-in for the H.Pipes package, written for this project (own code, shaped by its callers).
using System.Collections.Concurrent;
using System.IO.Pipes;

using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes;

/// <summary>Named pipe server accepting any number of clients, one <see cref="PipeConnection{T}"/> each.</summary>
public class PipeServer<T> : IAsyncDisposable
{
    private readonly string _pipeName;
    private readonly NewtonsoftJsonFormatter _formatter;
    private readonly ConcurrentDictionary<string, PipeConnection<T>> _connections = new();
    private CancellationTokenSource? _cts;
    private Task? _acceptLoop;
    private long _connectionCounter;

    public PipeServer(string pipeName, NewtonsoftJsonFormatter? formatter = null)
    {
        _pipeName = pipeName;
        _formatter = formatter ?? new NewtonsoftJsonFormatter();
    }

    public event EventHandler<ConnectionEventArgs<T>>? ClientConnected;
    public event EventHandler<ConnectionEventArgs<T>>? ClientDisconnected;
    public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;
    public event EventHandler<ExceptionEventArgs>? ExceptionOccurred;

    public bool IsStarted => _acceptLoop is not null;

    public Task StartAsync(CancellationToken ct = default)
    {
        if (IsStarted)
        {
            // A repeated start returns at once in this stub and keeps the running loop, whereas
            // H.Pipes throws InvalidOperationException when the server has already started.
            return Task.CompletedTask;
        }

        // The first listening instance is created here so clients can connect as soon as StartAsync returns.
        var listener = CreateListener();
        _cts = new CancellationTokenSource();
        _acceptLoop = Task.Run(() => AcceptLoopAsync(listener, _cts.Token), CancellationToken.None);
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken ct = default)
    {
        if (_cts is null || _acceptLoop is null)
        {
            return;
        }

        _cts.Cancel();
        try
        {
            await _acceptLoop.WaitAsync(ct).ConfigureAwait(false);
            foreach (var connection in _connections.Values)
            {
                connection.Close();
            }
        }
        finally
        {
            _cts.Dispose();
            _cts = null;
            _acceptLoop = null;
        }
    }

    /// <summary>Writes <paramref name="value"/> to the connection named <paramref name="pipeName"/>, if it is connected.</summary>
    public async Task WriteAsync(T value, string pipeName, CancellationToken ct = default)
    {
        if (_connections.TryGetValue(pipeName, out var connection))
        {
            await connection.WriteAsync(value, ct).ConfigureAwait(false);
        }
    }

    public async ValueTask DisposeAsync()
    {
        await StopAsync().ConfigureAwait(false);
        GC.SuppressFinalize(this);
    }

    private NamedPipeServerStream CreateListener() => new(
        _pipeName,
        PipeDirection.InOut,
        NamedPipeServerStream.MaxAllowedServerInstances,
        PipeTransmissionMode.Byte,
        PipeOptions.Asynchronous);

    private async Task AcceptLoopAsync(NamedPipeServerStream listener, CancellationToken ct)
    {
        while (true)
        {
            try
            {
                await listener.WaitForConnectionAsync(ct).ConfigureAwait(false);
            }
            catch
            {
                // StopAsync cancelled the wait (any other failure ends the loop too)
                await listener.DisposeAsync().ConfigureAwait(false);
                return;
            }

            var connection = new PipeConnection<T>(
                $"{_pipeName}_{Interlocked.Increment(ref _connectionCounter)}", listener, _formatter);
            _connections[connection.PipeName] = connection;
            _ = Task.Run(() => RunConnectionAsync(connection, ct), CancellationToken.None);

            // Keep another instance waiting for the next client.
            listener = CreateListener();
        }
    }

    private async Task RunConnectionAsync(PipeConnection<T> connection, CancellationToken ct)
    {
        try
        {
            await connection.ReadLoopAsync(
                () => ClientConnected?.Invoke(this, new ConnectionEventArgs<T>(connection)),
                message => MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(connection, message)),
                e => ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(e)),
                ct).ConfigureAwait(false);
        }
        finally
        {
            _connections.TryRemove(connection.PipeName, out _);
            connection.Close();
            ClientDisconnected?.Invoke(this, new ConnectionEventArgs<T>(connection));
        }
    }
}
