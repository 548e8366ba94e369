// Stand-in for the H.Pipes package, written for this project (own code, shaped by its callers).
using System.IO.Pipes;

using H.Formatters;
using H.Pipes.Utilities;

namespace H.Pipes;

/// <summary>One connected pipe end: ordered writes and a single sequential read loop.</summary>
public class PipeConnection<T>
{
    private readonly PipeStream _stream;
    private readonly NewtonsoftJsonFormatter _formatter;
    private readonly SemaphoreSlim _writeLock = new(1, 1);

    internal PipeConnection(string pipeName, PipeStream stream, NewtonsoftJsonFormatter formatter)
    {
        PipeName = pipeName;
        _stream = stream;
        _formatter = formatter;
    }

    public string PipeName { get; }

    internal async Task WriteAsync(T value, CancellationToken ct)
    {
        var payload = _formatter.Serialize(value);
        await _writeLock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            await PipeFrames.WriteAsync(_stream, payload, ct).ConfigureAwait(false);
        }
        finally
        {
            _writeLock.Release();
        }
    }

    /// <summary>
    /// Calls <paramref name="onConnected"/>, then reads messages until the pipe closes, handing each
    /// one to <paramref name="onMessage"/> in order. Disconnects and cancellation end the loop quietly;
    /// any other exception, including one from <paramref name="onConnected"/> (which skips the
    /// reading), goes to <paramref name="onError"/>.
    /// </summary>
    internal async Task ReadLoopAsync(Action onConnected, Action<T?> onMessage, Action<Exception> onError, CancellationToken ct)
    {
        try
        {
            onConnected();
        }
        catch (Exception e)
        {
            onError(e);
            return;
        }

        try
        {
            while (!ct.IsCancellationRequested)
            {
                var payload = await PipeFrames.ReadAsync(_stream, ct).ConfigureAwait(false);
                if (payload is null)
                {
                    return;
                }
                onMessage(_formatter.Deserialize<T>(payload));
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException or OperationCanceledException)
        {
            // ordinary disconnect or shutdown
        }
        catch (Exception e)
        {
            onError(e);
        }
    }

    internal void Close() => _stream.Dispose();
}
