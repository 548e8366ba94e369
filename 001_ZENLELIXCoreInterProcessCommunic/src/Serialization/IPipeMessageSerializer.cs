using ZENLELIX.Core.InterProcessCommunication.Entities;
using System.Diagnostics.CodeAnalysis;

namespace ZENLELIX.Core.InterProcessCommunication.Serialization;

/// <summary>
/// Representing a message serializer for IPC pipes.
/// </summary>
public interface IPipeMessageSerializer
{
    /// <summary>
    /// Serializes a <paramref name="message"/>.
    /// </summary>
    /// <typeparam name="T">Indicates the type of the data passed to this method.</typeparam>
    /// <param name="message">The <paramref name="message"/> to serialize.</param>
    /// <param name="connectionId">The identifier of the pipe connection.</param>
    /// <returns>The corresponding <see cref="PipeMessage"/> object resulted from the serialization.</returns>
    PipeMessage Serialize<T>(T message, string connectionId) where T : class;

    /// <summary>
    /// Attempts to deserialize a <paramref name="message"/>. Unsuccessful attempts result in a null object.
    /// </summary>
    /// <param name="message">The message to deserialize.</param>
    /// <param name="result">The resulting deserialized data.</param>
    /// <returns><b>True</b> if the deserialization attempt succeeded and <b>False</b> otherwise.</returns>
    bool TryDeserialize(PipeMessage message, [NotNullWhen(true)] out object? result);

    /// <summary>
    /// Attempts to deserialize a <paramref name="message"/>. Unsuccessful attempts result in a null object.
    /// </summary>
    /// <typeparam name="T">Indicates the type of the data expected from this method.</typeparam>
    /// <param name="message">The message to deserialize.</param>
    /// <param name="result">The resulting deserialized data.</param>
    /// <returns><b>True</b> if the deserialization attempt succeeded and <b>False</b> otherwise.</returns>
    bool TryDeserialize<T>(PipeMessage message, [NotNullWhen(true)] out T? result);
}
