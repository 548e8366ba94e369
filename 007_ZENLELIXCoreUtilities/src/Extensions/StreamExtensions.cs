/*
 * Copies one stream into another in fixed-size chunks and reports percent complete after each
 * write, measured against a caller-supplied total length.
 */
using System.IO;

namespace ZENLELIX.Core.Utilities.Extensions;
internal static class StreamExtensions
{
    public static async Task CopyToWithProgressReportingAsync(this Stream source, Stream destination, int bufferSize, long totalLength, IProgress<int>? progress, CancellationToken cancellationToken = default)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(bufferSize);
        if (!source.CanRead)
        {
            throw new ArgumentException("Has to be readable", "source");
        }

        if (!destination.CanWrite)
        {
            throw new ArgumentException("Has to be writable", "destination");
        }

        var buffer = new byte[bufferSize];
        long totalBytesRead = 0;
        int bytesRead;
        while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
        {
            await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
            totalBytesRead += bytesRead;
            if (totalLength > 0)
            {
                // Integer percent from the running total: 40,000 of 160,000 bytes gives 25. No
                // report is made when totalLength is 0 or less, and more bytes than totalLength
                // yields values above 100.
                progress?.Report((int)(100 * totalBytesRead / totalLength));
            }
        }
    }
}
