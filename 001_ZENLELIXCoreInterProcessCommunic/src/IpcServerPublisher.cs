/*
 * A typed server publisher. It serializes the message with the target connection id and hands it
 * to the server channel, which writes it only if that id has announced itself.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.InterProcessCommunication.Serialization;

namespace ZENLELIX.Core.InterProcessCommunication;
internal class IpcServerPublisher<T>(IPipeMessageSerializer _pipeMessageSerializer, IIpcServerPublishingChannel _ipcServerPublishingChannel) : IIpcServerPublisher<T>
    where T : class
{
    public async Task PublishAsync(T message, string connectionId)
    {
        var serializedMessage = _pipeMessageSerializer.Serialize(message, connectionId);
        await _ipcServerPublishingChannel.PublishAsync(serializedMessage, connectionId);
    }
}
