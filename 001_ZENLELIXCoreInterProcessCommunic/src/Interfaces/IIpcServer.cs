/*
 * Server-side counterparts: typed publishers serialize a message and send it through the internal
 * channel to one client chosen by connection id. IIpcServer starts the pipe and tracks which ids
 * are connected.
 */
using ZENLELIX.Core.InterProcessCommunication.Entities;

namespace ZENLELIX.Core.InterProcessCommunication.Interfaces;

public interface IIpcServerPublisher<T> where T : class
{
    Task PublishAsync(T message, string connectionId);
}

internal interface IIpcServerPublishingChannel
{
    Task PublishAsync(PipeMessage message, string connectionId);
}

public interface IIpcServer : IAsyncDisposable
{
    Task StartAsync();
    bool IsClientConnected(string connectionId);
    Task EnsureClientConnectedAsync(string connectionId, CancellationToken ct);
    IEnumerable<string> ConnectedClients { get; }

    bool IsStarted { get;  }
}
