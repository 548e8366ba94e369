/*
 * Hosts a named-pipe server that exchanges PipeMessage objects with clients as JSON and maps
 * connection ids to pipe connections. A client becomes addressable only after it sends a
 * ClientConnectedMessage. The receive handler then records its connection, releases anyone waiting
 * in EnsureClientConnectedAsync, and still passes the message to the shared handler. Publishing
 * looks up the id and writes to that connection's pipe; ids never announced, or removed on
 * disconnect, are logged and skipped. Both dictionaries are concurrent because pipe events and
 * callers run on different threads.
 */
using ZENLELIX.Core.InterProcessCommunication.Configuration;
using ZENLELIX.Core.InterProcessCommunication.Entities;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.InterProcessCommunication.MessageHandling;

using H.Formatters;
using H.Pipes;
using H.Pipes.Args;
using H.Pipes.Utilities;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using System.Collections.Concurrent;

namespace ZENLELIX.Core.InterProcessCommunication;
internal class IpcServer : IIpcServer, IIpcServerPublishingChannel
{
    private readonly PipeServer<PipeMessage> _pipeServer;
    private readonly ILogger<IpcServer> _logger;
    private readonly IIpcMessageHandler _messageHandler;
    private readonly IOptions<IpcServerConfiguration> _configuration;
    /// <summary>
    /// Maps connection id to pipe connection. Filled only by ClientConnectedMessage and emptied on
    /// disconnect, so a connected pipe that has not announced itself is absent.
    /// </summary>
    private readonly ConcurrentDictionary<string, PipeConnection<PipeMessage>> _clientConnections = new();
    /// <summary>
    /// One waiter per connection id, shared by concurrent callers of EnsureClientConnectedAsync and
    /// completed when that id announces itself.
    /// </summary>
    private readonly ConcurrentDictionary<string, TaskCompletionSource> _clientConnectionsWaiters = new();

    public IpcServer(ILogger<IpcServer> logger, IIpcMessageHandler messageHandler, IOptions<IpcServerConfiguration> configuration)
    {
        _logger = logger;
        _messageHandler = messageHandler;
        _configuration = configuration;
        _pipeServer = new PipeServer<PipeMessage>(_configuration.Value.PipeName, formatter: new NewtonsoftJsonFormatter());

        _pipeServer.ClientDisconnected += (o, args) =>
        {
            OnClientDisconnected(o, args);
        };

        _pipeServer.MessageReceived += async (o, args) =>
        {
            await OnMessageReceivedAsync(o, args);
        };

        _pipeServer.ClientConnected += (o, args) =>
        {
            _logger.LogInformation($"Client connected to IPC server");
        };
        _pipeServer.ExceptionOccurred += (o, args) =>
        {
            _logger.LogError($"PipeServer exception occured {args.Exception.Message} {args.Exception.StackTrace}");
        };
    }

    public bool IsStarted => _pipeServer.IsStarted;
    /// <summary>
    /// A live view of the dictionary keys that can change while it is being enumerated.
    /// </summary>
    public IEnumerable<string> ConnectedClients => _clientConnections.Keys;

    public bool IsClientConnected(string connectionId)
    {
        return _clientConnections.ContainsKey(connectionId);
    }


    public async Task StartAsync()
    {
        await _pipeServer.StartAsync();
    }

    public async Task EnsureClientConnectedAsync(string connectionId, CancellationToken ct)
    {
        // Registered before the connection check, so a connect message between the two still finds
        // it; callers waiting on the same id share it.
        var completionSource = _clientConnectionsWaiters.GetOrAdd(connectionId, _ => new TaskCompletionSource());
        if (_clientConnections.ContainsKey(connectionId))
        {
            // Already connected, so the source completes now and the await below returns at once.
            completionSource.TrySetResult();
        }
        try
        {
            // Throws on cancellation; the finally block still runs.
            await completionSource.Task.WaitAsync(ct);
        }
        finally
        {
            // Removes the entry only if it still holds this same source, so a newer waiter added
            // for the id is not dropped.
            _clientConnectionsWaiters.TryRemove(new KeyValuePair<string, TaskCompletionSource>(connectionId, completionSource));
        }
    }

    public async Task PublishAsync(PipeMessage message, string connectionId)
    {
        if (_clientConnections.TryGetValue(connectionId, out var connection))
        {
            _logger.LogTrace($"Publishing {message.Type.FullName}\n {message.Message}\n to client connection {connectionId}");
            // Writes only to the named pipe of that one connection, not to every client.
            await _pipeServer.WriteAsync(message, connection.PipeName);
        }
        else
        {
            _logger.LogError($"Could not publish {message.Type.FullName}\n {message.Message}\n since client connection {connectionId} not found");
        }
    }

    public async ValueTask DisposeAsync()
    {
        _logger.LogError($"Disposing Ipc Server. IsStarted: {_pipeServer.IsStarted}");
        if (_pipeServer.IsStarted)
        {
            await _pipeServer.StopAsync();
        }
        await _pipeServer.DisposeAsync();
    }

    private void OnClientDisconnected(object? sender, ConnectionEventArgs<PipeMessage> args)
    {
        // sender can be either server or client
        // thats why we need to find it by value :(
        var client = _clientConnections.FirstOrDefault(x => x.Value == args.Connection).Key;
        if (!string.IsNullOrEmpty(client))
        {
            _clientConnections.Remove(client, out _);
        }
        _logger.LogInformation($"Client with connectionId {client} disconnected to IPC server. Connections count: {_clientConnections.Count}");
    }

    private async Task OnMessageReceivedAsync(object? sender, ConnectionMessageEventArgs<PipeMessage> args)
    {
        if (args.Message != null && args.Message.Type == typeof(ClientConnectedMessage))
        {
            // Overwrites any earlier pipe for the same id, so a reconnecting client replaces its
            // old entry.
            _clientConnections[args.Message.ConnectionId] = args.Connection;
            _logger.LogInformation($"Got {nameof(ClientConnectedMessage)} from connection {args.Message.ConnectionId}. Connections count: {_clientConnections.Count}");

            // Completing the waiter here covers callers that registered before the announcement;
            // the check in EnsureClientConnectedAsync covers those that come after.
            if (_clientConnectionsWaiters.TryGetValue(args.Message.ConnectionId, out var waiter))
            {
                waiter.TrySetResult();
            }
        }

        // Every message reaches the handler, including the announcement and a null message, which
        // the handler ignores.
        await _messageHandler.HandleMessageAsync(args.Message);
    }
}
