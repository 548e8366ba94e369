/*
 * Stores strings and objects in files encrypted with Windows DPAPI through ProtectedData and
 * decrypts them on read. The string version uses machine scope, so any account on the same machine
 * can decrypt the file. The generic version serializes T to JSON and uses current-user scope, so
 * only the same Windows account can read it back.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace ZENLELIX.Core.Infrastructure.FileProtection;

internal class ProtectedFile : IProtectedFile
{
    private static byte[] ENTROPY = new byte[] {0, 0, 0, 0, 0};

    public Task Clear(string path)
    {
        // Deleting an absent file does not throw, so Clear can be called repeatedly.
        File.Delete(path);
        return Task.CompletedTask;
    }

    public async Task<string> ReadAsync(string path)
    {
        var encryptedData = await File.ReadAllBytesAsync(path);
        // A missing file throws from ReadAllBytesAsync here, while the generic version returns a
        // new T instead.
        var data = ProtectedData.Unprotect(encryptedData, ENTROPY, DataProtectionScope.LocalMachine);

        return Encoding.UTF8.GetString(data);
    }

    public async Task WriteAsync(string path, string content)
    {
        var encryptedData = ProtectedData.Protect(
            Encoding.UTF8.GetBytes(content),
            ENTROPY,
            DataProtectionScope.LocalMachine);

        await File.WriteAllBytesAsync(path, encryptedData);
    }
}

internal class ProtectedFile<T> : IProtectedFile<T> where T : class, new()
{
    private static byte[] ENTROPY = new byte[] {0, 0, 0, 0, 0};

    public Task Clear(string path)
    {
        File.Delete(path);
        return Task.CompletedTask;
    }

    public async Task<T> ReadAsync(string path)
    {
        if (!File.Exists(path))
        {
            return new T();
        }

        var encryptedData = await File.ReadAllBytesAsync(path);
        var data = ProtectedData.Unprotect(encryptedData, ENTROPY, DataProtectionScope.CurrentUser);

        // If WriteAsync was given null content, it stored JSON null, and that deserializes back to
        // null rather than to a new T.
        var result = JsonSerializer.Deserialize<T>(Encoding.UTF8.GetString(data));

        return result;
    }

    public async Task WriteAsync(string path, T content)
    {
        var encryptedData = ProtectedData.Protect(
            Encoding.UTF8.GetBytes(JsonSerializer.Serialize(content)),
            ENTROPY,
            DataProtectionScope.CurrentUser);

        await File.WriteAllBytesAsync(path, encryptedData);
    }
}
