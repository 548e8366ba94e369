/*
 * Exception for a message that needs an active IPC connection when no client with the given
 * connection id is connected. It records that connection id and the message type.
 */
namespace ZENLELIX.Assistant.Installer.Communication.Exceptions;

public class ClientNotConnectedException : Exception
{
    public string ConnectionId { get; }
    public Type MessageType { get; }
    public ClientNotConnectedException() { }
    public ClientNotConnectedException(string message) : base(message) { }
    public ClientNotConnectedException(string message, Exception inner) : base(message, inner) { }
    /// <summary>
    /// Only this constructor sets ConnectionId and MessageType. The other constructors leave both
    /// null.
    /// </summary>
    public ClientNotConnectedException(string connectionId, Type messageType)
        : base($"Client with connecitonId {connectionId} not connected, but active connection is required to send {messageType.Name}")
    {
        ConnectionId = connectionId;
        MessageType = messageType;
    }
}
