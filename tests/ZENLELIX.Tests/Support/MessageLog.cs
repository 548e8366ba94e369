using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Tests.Support;

/// <summary>
/// Everything the subscribers of one test received, in arrival order.
/// </summary>
public class MessageLog
{
    private readonly List<(object Message, string ConnectionId)> _entries = new();

    public void Add(object message, string connectionId)
    {
        lock (_entries)
        {
            _entries.Add((message, connectionId));
        }
    }

    public List<(object Message, string ConnectionId)> Snapshot()
    {
        lock (_entries)
        {
            return _entries.ToList();
        }
    }

    public List<object> Messages => Snapshot().Select(e => e.Message).ToList();

    public async Task<List<object>> WaitForAsync(Func<List<object>, bool> condition, TimeSpan timeout)
    {
        await Poll.UntilAsync(() => condition(Messages), timeout);
        return Messages;
    }
}

public static class Poll
{
    /// <summary>
    /// Waits until <paramref name="condition"/> holds or <paramref name="timeout"/> has passed;
    /// the caller asserts what it expects afterwards.
    /// </summary>
    public static async Task UntilAsync(Func<bool> condition, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        while (!condition() && DateTime.UtcNow < deadline)
        {
            await Task.Delay(50);
        }
    }
}

public class RecordingSubscriber<T>(MessageLog _log) : IIpcSubscriber<T>
{
    public Task OnMessageReceivedAsync(T message, string connectionId)
    {
        _log.Add(message!, connectionId);
        return Task.CompletedTask;
    }
}
