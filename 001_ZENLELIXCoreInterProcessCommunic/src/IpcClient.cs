/*
 * Wraps a named-pipe client that exchanges PipeMessage objects with the server as JSON.
 * ConnectAsync stores the connection id first. When the pipe reports a connection, a
 * ClientConnectedMessage stamped with that id is sent so the server can map the id to this pipe.
 * Incoming messages go straight to the shared message handler, which dispatches them to
 * subscribers. A disconnection triggers a reconnect unless the configuration turns that off or a
 * disconnect or dispose was requested; the volatile flag records that request across event
 * threads.
 */
using ZENLELIX.Core.InterProcessCommunication.Configuration;
using ZENLELIX.Core.InterProcessCommunication.Entities;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.InterProcessCommunication.MessageHandling;
using ZENLELIX.Core.InterProcessCommunication.Serialization;
using H.Formatters;
using H.Pipes;
using H.Pipes.Args;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ZENLELIX.Core.InterProcessCommunication;

internal class IpcClient : IIpcClient, IIpcClientPublishingChannel
{
    private readonly PipeClient<PipeMessage> _pipeClient;
    private readonly ILogger<IpcClient> _logger;
    private readonly IServiceProvider _serviceProvider;
    private readonly IIpcMessageHandler _messageHandler;
    private readonly IPipeMessageSerializer _pipeMessageSerializer;
    private readonly IOptions<IpcClientConfiguration> _configuration;

    /// <summary>
    /// Set only after a successful write through PublishAsync, including the
    /// ClientConnectedMessage; RepublishLastMessage resends it.
    /// </summary>
    private PipeMessage? _lastPipeMessage;
    /// <summary>
    /// Set by DisconnectAsync and DisposeAsync and cleared by ConnectAsync; the disconnect handler
    /// reads it on an event thread, hence volatile.
    /// </summary>
    private volatile bool _isDisconnectRequested;

    /// <summary>
    /// Communication guid for communication with server. Client should not receive published messages without ConnectionId
    /// </summary>
    public string? ConnectionId { get; private set; }
    public IpcClient(ILogger<IpcClient> logger, IServiceProvider serviceProvider, IIpcMessageHandler messageHandler, IPipeMessageSerializer pipeMessageSerializer, IOptions<IpcClientConfiguration> configuration)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _messageHandler = messageHandler;
        _pipeMessageSerializer = pipeMessageSerializer;
        _configuration = configuration;
        // "." is the local machine; the configured interval is passed as a TimeSpan, so 500
        // becomes 0.5 seconds.
        _pipeClient = new PipeClient<PipeMessage>(_configuration.Value.PipeName, ".", TimeSpan.FromMilliseconds(_configuration.Value.ReconnectIntervalMs), new NewtonsoftJsonFormatter()); 

        _pipeClient.MessageReceived += async (o, args) => { 
            await _messageHandler.HandleMessageAsync(args.Message); 
        };

        _pipeClient.Connected += async (o, args) =>
        {
            await OnConnectedAsync(o, args);
        };

        _pipeClient.Disconnected += async (o, args) =>
        {
            await OnDisconnectAsync(o, args);
        };
        _pipeClient.ExceptionOccurred += (o, args) =>
        {
            _logger.LogError($"PipeClient exception occured {args.Exception.Message} {args.Exception.StackTrace}");
        };

    }

    public bool IsConnected => _pipeClient.IsConnected;
    public bool IsConnecting => _pipeClient.IsConnecting;

    /// <summary>
    /// Connect without retry if connection failed operation will throw exception
    /// </summary>
    /// <param name="connectionId"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    public async Task ConnectAsync(string connectionId, CancellationToken ct = default)
    {
        // Must be set before connecting, because the Connected handler reads it and sends nothing
        // while it is null.
        ConnectionId = connectionId;
        // Cleared so that an unexpected drop after this call reconnects again.
        _isDisconnectRequested = false;
        await _pipeClient.ConnectAsync(ct).ConfigureAwait(false);
    }


    public async Task DisconnectAsync(CancellationToken ct = default)
    {
        _isDisconnectRequested = true;
        await _pipeClient.DisconnectAsync(ct).ConfigureAwait(false);
    }

    public async Task PublishAsync(PipeMessage message, CancellationToken ct = default)
    {
        if (ConnectionId is not null)
        {
            _logger.LogTrace($"Publishing {message.Type.FullName}\n {message.Message}\n to server connection {ConnectionId}");
            await _pipeClient.WriteAsync(message, ct);
            // Recorded only after the write completes, so a write that throws leaves the previous
            // message in place.
            _lastPipeMessage = message;
        }
        else
        {
            _logger.LogError($"Could not publish {message.Type.FullName}\n {message.Message}\n  sicne server connection is not established");
        }
    }

    public async ValueTask DisposeAsync()
    {
        _isDisconnectRequested = true;
        // Disconnects only when connected; the flag set above stops the disconnect handler from
        // reconnecting during disposal.
        if (_pipeClient.IsConnected)
        {
            await _pipeClient.DisconnectAsync();
        }
        await _pipeClient.DisposeAsync();
    }

    private async Task OnConnectedAsync(object? sender, ConnectionEventArgs<PipeMessage> e)
    {
        // Without an id the server cannot register this client, so the announcement is skipped.
        if (ConnectionId is null)
        {
            return;
        }
        // Goes through PublishAsync, so this announcement also becomes the last message available
        // to RepublishLastMessage.
        await this.PublishAsync(_pipeMessageSerializer.Serialize(new ClientConnectedMessage(), ConnectionId));
        _logger.LogInformation($"Client connected to IPC server with connectionId {ConnectionId}");
    }

    private async Task OnDisconnectAsync(object? sender, ConnectionEventArgs<PipeMessage> e)
    {

        _logger.LogInformation($"Client disconnected from IPC server with connectionId {ConnectionId}");
        // Reconnects only after drops the caller did not ask for; after DisconnectAsync, for
        // example, the flag is true and nothing happens.
        if (_configuration.Value.AutoReconnect && !_isDisconnectRequested)
        {
            await _pipeClient.ConnectAsync().ConfigureAwait(false);
        }        
    }

    /// <summary>
    /// This is needed since client can save last pipe message and republish it by demand  
    /// </summary>
    /// <returns></returns>
    public async Task RepublishLastMessage(CancellationToken ct = default)
    {
        // Null until the first successful publish, and then there is nothing to resend.
        if (_lastPipeMessage != null)
        {
            await _pipeClient.WriteAsync(_lastPipeMessage, ct);
        }
    }
}
