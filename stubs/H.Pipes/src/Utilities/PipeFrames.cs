// Stand-in for the H.Pipes package, written for this project (own code, shaped by its callers).
using System.Buffers.Binary;

namespace H.Pipes.Utilities;

/// <summary>Length-prefixed framing: 4-byte little-endian payload length, then the payload.</summary>
internal static class PipeFrames
{
    public static async Task WriteAsync(Stream stream, byte[] payload, CancellationToken ct)
    {
        var frame = new byte[4 + payload.Length];
        BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length);
        payload.CopyTo(frame, 4);
        await stream.WriteAsync(frame, ct).ConfigureAwait(false);
        await stream.FlushAsync(ct).ConfigureAwait(false);
    }

    /// <summary>Reads one frame; returns null when the other side has closed the pipe.</summary>
    public static async Task<byte[]?> ReadAsync(Stream stream, CancellationToken ct)
    {
        var header = new byte[4];
        if (await stream.ReadAtLeastAsync(header, 4, throwOnEndOfStream: false, ct).ConfigureAwait(false) < 4)
        {
            return null;
        }

        var payload = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
        if (await stream.ReadAtLeastAsync(payload, payload.Length, throwOnEndOfStream: false, ct).ConfigureAwait(false) < payload.Length)
        {
            return null;
        }

        return payload;
    }
}
