/*
 * Reads the registry by opening subkeys of the local machine hive by relative path, except
 * GetKeyValue, which takes a full path including the root name. Missing keys or values become an
 * empty string or an empty array instead of null.
 */
using Microsoft.Win32;

namespace ZENLELIX.Core.Utilities.RegistryPathFinding;

internal class RegistryPathFinder : IRegistryPathFinder
{
    public bool HasPathLocalMachine(string path)
    {
        using RegistryKey? registryKey = Registry.LocalMachine.OpenSubKey(path);
        return registryKey is not null;
    }

    public bool HasKeyValueLocalMachine(string path, string key, string value)
    {
        using RegistryKey? registryKey = Registry.LocalMachine.OpenSubKey(path);
        // A missing value reads as an empty string, so value "" matches an existing key lacking
        // that value, while a missing key yields null and false.
        if (registryKey?.GetValue(key, string.Empty)?.ToString() == value)
        {
            return true;
        }
        return false;
    }

    public string GetLocalMachineKeyValue(string path, string key)
    {
        using RegistryKey? registryKey = Registry.LocalMachine.OpenSubKey(path);
        return registryKey?.GetValue(key, string.Empty)?.ToString() ?? string.Empty;
    }

    public string[] GetLocalMachineKeyValueNames(string path)
    {
        using RegistryKey? registryKey = Registry.LocalMachine.OpenSubKey(path);
        return registryKey?.GetValueNames() ?? [];
    }

    public string GetKeyValue(string path, string key)
    {
        return Registry.GetValue(path, key, string.Empty)?.ToString() ?? string.Empty;
    }
}
