using System.IO;

namespace ZENLELIX.Core.Utilities.Extensions;
internal static class DirectoryInfoExtensions
{

    /// <summary>
    /// Evaluated once per process when the class is first used.
    /// </summary>
    private static string[] systemPaths = new string[]
    {
        Environment.GetFolderPath(Environment.SpecialFolder.System),
        Environment.GetFolderPath(Environment.SpecialFolder.Windows)
    };

    /// <summary>
    /// A plain prefix test: for example, a folder named Windows2 next to Windows also counts as a
    /// system directory. A folder the system lacks comes back empty and matches nothing.
    /// </summary>
    public static bool IsSystemDirectory(this DirectoryInfo directoryInfo) 
        => systemPaths.Any(sysPath  => sysPath.Length > 0 && directoryInfo.FullName.StartsWith(sysPath,
                                       StringComparison.OrdinalIgnoreCase));
}
