/*
 * Contract for registry lookups: key presence, value reads and value names, mostly under the local
 * machine hive.
 */
namespace ZENLELIX.Core.Utilities.RegistryPathFinding;
public interface IRegistryPathFinder
{
    bool HasPathLocalMachine(string path);
    string GetKeyValue(string path, string key);
    string GetLocalMachineKeyValue(string path, string key);
    string[] GetLocalMachineKeyValueNames(string path);
    bool HasKeyValueLocalMachine(string path, string key, string value);
}
