/*
 * Contracts for reading, writing and clearing files at a path that hold either strings or objects
 * of T.
 */
namespace ZENLELIX.Core.Infrastructure.FileProtection;

public interface IProtectedFile
{
    Task<string> ReadAsync(string path);
    Task WriteAsync(string path, string content);
    Task Clear(string path);
}

public interface IProtectedFile<T> where T : class, new()
{
    Task<T> ReadAsync(string path);
    Task WriteAsync(string path, T content);
    Task Clear(string path);
}
