using System.Diagnostics.CodeAnalysis;

namespace ZENLELIX.Core.Utilities.FileUtilities;
public interface IFileInfoService
{
    bool Exists(string path, long expectedLength);
    /// <summary>
    /// Checks only existence, not size.
    /// </summary>
    bool Exists(string path);
    /// <summary>
    /// Checks whether given file pattern exists in specified directory without throwing error if there are multiple files
    /// </summary>
    /// <param name="path">Path</param>
    /// <param name="searchPattern">File pattern</param>
    /// <param name="filePath">File path</param>
    /// <returns><see langword="true"/> if single matching file was found; <see langword="false"/> if none or multiple were found</returns>
    bool UniqueExistsInDirectory(string path, string searchPattern, [NotNullWhen(true)] out string? filePath);
}
