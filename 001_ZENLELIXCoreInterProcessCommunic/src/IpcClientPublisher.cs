/*
 * A typed client publisher. It stamps the message with the client's current connection id,
 * serializes it, and passes it to the publishing channel. Until ConnectAsync has set an id,
 * messages are dropped silently.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.InterProcessCommunication.Serialization;

namespace ZENLELIX.Core.InterProcessCommunication;
internal class IpcClientPublisher<T>(IPipeMessageSerializer _pipeMessageSerializer, IIpcClient _ipcClient, IIpcClientPublishingChannel _ipcClientPublishingChannel) : IIpcClientPublisher<T>
    where T : class
{
    public async Task PublishAsync(T message, CancellationToken ct = default)
    {
        if (_ipcClient.ConnectionId != null)
        {
            var serializedMessage = _pipeMessageSerializer.Serialize(message, _ipcClient.ConnectionId);
            await _ipcClientPublishingChannel.PublishAsync(serializedMessage, ct);
        }
    }
}
