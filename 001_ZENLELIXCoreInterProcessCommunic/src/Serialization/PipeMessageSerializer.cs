/*
 * Converts between typed objects and PipeMessage envelopes with Newtonsoft.Json. Serialize records
 * the static type T rather than the runtime type, so the receiver deserializes into T.
 * TryDeserialize reports failure through a flag set by the error callback instead of throwing.
 */
using ZENLELIX.Core.InterProcessCommunication.Entities;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;

namespace ZENLELIX.Core.InterProcessCommunication.Serialization;

internal class PipeMessageSerializer : IPipeMessageSerializer
{
    private readonly ILogger<PipeMessageSerializer> _logger;

    public PipeMessageSerializer(ILogger<PipeMessageSerializer> _logger)
    {
        this._logger = _logger;
    }

    public PipeMessage Serialize<T>(T message, string connectionId) where T : class
    {
        var messageStr = JsonConvert.SerializeObject(message);
        return new PipeMessage(typeof(T), messageStr, connectionId);
    }

    public bool TryDeserialize(PipeMessage message, [NotNullWhen(true)] out object? result)
    {
        bool success = true;
        // Errors are marked as handled so deserialization continues; the flag, not the result,
        // tells the caller that it failed.
        var settings = new JsonSerializerSettings { Error = (sender, args) => {
            success = false;
            args.ErrorContext.Handled = true;
            _logger.LogError($"Could not deserialize {message.Message} of type {message.Type.FullName}.");
        },
            MissingMemberHandling = MissingMemberHandling.Error   //action in case if class members doesn't match JSON properties.
        };
        result = JsonConvert.DeserializeObject(message.Message, message.Type, settings); //behavior in case if values or class members doesn't match (out of range values / can't cast to types from classes)
        
        return success;
    }

    public bool TryDeserialize<T>(PipeMessage message, [NotNullWhen(true)] out T? result)
    {
        // Fails when the body does not deserialize or yields a type other than T.
        if (TryDeserialize(message, out var val) && val is T tVal)
        {
            result = tVal;
            return true;
        }
        result = default;
        return false;
    }
}
