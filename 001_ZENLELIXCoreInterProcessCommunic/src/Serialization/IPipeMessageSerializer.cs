using ZENLELIX.Core.InterProcessCommunication.Entities;

using System.Diagnostics.CodeAnalysis;

namespace ZENLELIX.Core.InterProcessCommunication.Serialization;

public interface IPipeMessageSerializer
{
    PipeMessage Serialize<T>(T message, string connectionId) where T : class;
    bool TryDeserialize(PipeMessage message, [NotNullWhen(true)] out object? result);
    bool TryDeserialize<T>(PipeMessage message, [NotNullWhen(true)] out T? result);
}
