/*
 * The envelope for every pipe transfer: the type used to pick a subscriber and deserialize, the
 * JSON body, and the connection id it belongs to.
 */
namespace ZENLELIX.Core.InterProcessCommunication.Entities;

public class PipeMessage(Type type, string message, string connectionId)
{
    /// <summary>
    /// C# type of the message
    /// </summary>
    public Type Type { get;} = type;

    /// <summary>
    /// Serialized message
    /// </summary>
    public string Message { get; init; } = message;

    /// <summary>
    /// Id of connection to which this message should be sent
    /// </summary>
    public string ConnectionId { get; init; } = connectionId;
}
