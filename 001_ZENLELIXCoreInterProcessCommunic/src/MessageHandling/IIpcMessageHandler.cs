using ZENLELIX.Core.InterProcessCommunication.Entities;

namespace ZENLELIX.Core.InterProcessCommunication.MessageHandling;
internal interface IIpcMessageHandler
{
    /// <summary>
    /// <para>Accepts pipe message with its type and serialized body</para>
    /// The message type will be used for deserializing into proper Data Transfer Object
    /// </summary>
    /// <param name="message">Pipe message holding the type, the serialized body and the connection id</param>
    /// <returns></returns>
    Task HandleMessageAsync(PipeMessage message);
}
