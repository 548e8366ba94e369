/*
 * Dispatches a received PipeMessage to the subscriber registered for its type. It builds the
 * closed IIpcSubscriber interface from the message's Type and resolves one instance from the
 * service provider. It then deserializes the JSON body with the shared serializer and invokes
 * OnMessageReceivedAsync by reflection. A missing subscriber, a missing method, or a body that
 * fails to deserialize is logged, and the message is dropped.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.InterProcessCommunication.Serialization;
using Microsoft.Extensions.Logging;
using ZENLELIX.Core.InterProcessCommunication.Entities;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace ZENLELIX.Core.InterProcessCommunication.MessageHandling;
internal class IpcMessageHandler : IIpcMessageHandler
{
    private readonly ILogger<IpcMessageHandler> _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly IPipeMessageSerializer _serializer;

    public IpcMessageHandler(ILogger<IpcMessageHandler> _logger, IServiceProvider _serviceProvider, IPipeMessageSerializer _serializer)
    {
        this._logger = _logger;
        this._serviceProvider = _serviceProvider;
        this._serializer = _serializer;
    }

    public async Task HandleMessageAsync(PipeMessage pipeMessage)
    {
        if (pipeMessage == null)
        {
            return;
        }
        _logger.LogInformation($"Got message {pipeMessage.Type}");


        // For example, a ClientConnectedMessage type yields
        // IIpcSubscriber<ClientConnectedMessage>; without such a registration the message is only
        // logged.
        var subscriberInterface = typeof(IIpcSubscriber<>).MakeGenericType(pipeMessage.Type);
        var subscriber = _serviceProvider.GetService(subscriberInterface);
        if (subscriber == null)
        {
            _logger.LogWarning($"IPC subscriber of type {pipeMessage.Type}  not found");
            return;
        }

        var receivingMethod = subscriberInterface.GetMethod("OnMessageReceivedAsync");
        if (receivingMethod == null)
        {
            _logger.LogError($"Subscriber method OnMessageReceivedAsync not found");
            return;
        }


        // Deserializes only after a subscriber is found, so messages nobody handles are never
        // parsed.
        if (!_serializer.TryDeserialize(pipeMessage, out var deserializedData))
        {
            _logger.LogError("Could not deserialize handled message " + pipeMessage.Type.FullName);
            return;
        }

        // Awaiting the returned Task means the handler finishes only after the subscriber does.
        if (receivingMethod.Invoke(subscriber, [deserializedData, pipeMessage.ConnectionId]) is Task asyncResult)
        {
            await asyncResult;
        }
    }
}
