/*
 * File-system checks: existence with an exact byte length, plain existence, and a search expecting
 * one pattern match.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZENLELIX.Core.Utilities.FileUtilities;

public class FileInfoService : IFileInfoService
{
    public bool Exists(string path, long expectedLength)
    {
        var fileInfo = new FileInfo(path);
        return fileInfo is not null && fileInfo.Exists && fileInfo.Length == expectedLength;
    }

    public bool Exists(string path)
    {
        return File.Exists(path);
    }

    public bool UniqueExistsInDirectory(string path, string searchPattern, [NotNullWhen(true)] out string? filePath)
    {
        // Matches only a one-element result; zero or several matches give false with filePath
        // null.
        return (filePath = Directory.GetFiles(path, searchPattern) is [var single] ? single : null) is not null;
    }
}
