using ZENLELIX.Core.InterProcessCommunication.Entities;

namespace ZENLELIX.Core.InterProcessCommunication.MessageHandling;

/// <summary>
/// Representing a handler for messages received over IPC pipes.
/// </summary>
internal interface IIpcMessageHandler
{
    /// <summary>
    /// Handles a received <paramref name="pipeMessage"/>.
    /// <para>Accepts pipe message with its type and serialized body</para>
    /// The message type will be used for deserializing into proper Data Transfer Object
    /// </summary>
    /// <param name="pipeMessage">The message to handle: its type, the serialized body and the connection id.</param>
    /// <returns></returns>
    Task HandleMessageAsync(PipeMessage pipeMessage);
}
