/*
 * Client-side contracts: typed publishers turn a message into a PipeMessage and hand it to the
 * publishing channel, which writes it to the pipe and can resend the last message. IIpcClient
 * controls the connection and carries the connection id stamped on outgoing messages.
 */
using ZENLELIX.Core.InterProcessCommunication.Entities;

namespace ZENLELIX.Core.InterProcessCommunication.Interfaces;

public interface IIpcClientPublisher<T> where T : class
{
    Task PublishAsync(T message, CancellationToken ct = default);
}

public interface IIpcClientPublishingChannel
{
    Task PublishAsync(PipeMessage message, CancellationToken ct = default);

    /// <summary>
    /// This is needed since client can save last pipe message and republish it by demand  
    /// </summary>
    /// <returns></returns>
    Task RepublishLastMessage(CancellationToken ct = default);
}

public interface IIpcClient : IAsyncDisposable 
{
    Task ConnectAsync(string connectionId, CancellationToken ct = default);
    Task DisconnectAsync(CancellationToken ct = default);
    bool IsConnected { get;  }
    bool IsConnecting { get; }
    string? ConnectionId { get;  }
}
