/*
 * Contract for starting a program elevated unless waived, with optional waiting and exit-code
 * checking.
 */
namespace ZENLELIX.Core.Utilities.ElevatedStartup;
public interface IElevatedApplicationStarter
{
    Task<int> StartAsync(string path, string arguments = "", bool hideWindow = true, bool waitForExit = false, bool throwOnNonZeroCode = false, bool ignoreElevationIfAlreadyAdmin = false);
}
