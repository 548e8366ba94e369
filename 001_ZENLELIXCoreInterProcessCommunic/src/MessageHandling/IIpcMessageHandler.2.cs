using ZENLELIX.Core.InterProcessCommunication.Entities;
using System.Threading.Tasks;

namespace ZENLELIX.Core.InterProcessCommunication.MessageHandling;

/// <summary>
/// Representing a handler for messages received over IPC pipes.
/// </summary>
internal interface IIpcMessageHandler
{
    /// <summary>
    /// Handles a received <paramref name="pipeMessage"/>.
    /// </summary>
    /// <param name="pipeMessage">The message to handle.</param>
    Task HandleMessageAsync(PipeMessage pipeMessage);
}
