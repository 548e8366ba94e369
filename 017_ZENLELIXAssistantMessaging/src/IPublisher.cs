/*
 * Contract for sending one message of a reference type and awaiting completion.
 */
using System.Threading.Tasks;

namespace ZENLELIX.Assistant.Messaging;

public interface IPublisher<T> where T : class
{
    Task PublishAsync(T message);
}
