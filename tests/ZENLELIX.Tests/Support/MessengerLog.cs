using CommunityToolkit.Mvvm.Messaging;

namespace ZENLELIX.Tests.Support;

/// <summary>
/// Receives the given message types from the Assistant's in-app messenger while it is alive.
/// </summary>
public sealed class MessengerLog : IDisposable
{
    private readonly MessageLog _log = new();

    public List<object> Messages => _log.Messages;

    public MessengerLog Listen<T>() where T : class
    {
        WeakReferenceMessenger.Default.Register<T>(this, (_, message) => _log.Add(message, string.Empty));
        return this;
    }

    public Task<List<object>> WaitForAsync(Func<List<object>, bool> condition, TimeSpan timeout) => _log.WaitForAsync(condition, timeout);

    public void Dispose() => WeakReferenceMessenger.Default.UnregisterAll(this);
}
