/*
 * Implemented per message type; it is called with the deserialized message and the sender's
 * connection id.
 */
namespace ZENLELIX.Core.InterProcessCommunication.Interfaces;

public interface IIpcSubscriber<T>
{
    Task OnMessageReceivedAsync(T message, string connectionId);
}
