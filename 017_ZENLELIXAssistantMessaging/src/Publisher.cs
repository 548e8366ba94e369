/*
 * Sends each message synchronously through the shared default WeakReferenceMessenger, then returns
 * an already completed task.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;

namespace ZENLELIX.Assistant.Messaging;

public class Publisher<T> : IPublisher<T> where T : class
{
    public Task PublishAsync(T message)
    {
        WeakReferenceMessenger.Default.Send(message);
        return Task.CompletedTask;
    }
}
