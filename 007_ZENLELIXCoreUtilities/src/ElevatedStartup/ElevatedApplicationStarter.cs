/*
 * Starts a program through the shell and, by default, uses the runas verb so Windows asks for
 * elevation. Without waitForExit the result is always 0. When waiting, the exit code is returned,
 * or it is raised as a ProcessExecutionException if it is non-zero and throwOnNonZeroCode is set.
 */
using ZENLELIX.Core.Utilities.Exceptions;
using System.Diagnostics;

namespace ZENLELIX.Core.Utilities.ElevatedStartup;
internal class ElevatedApplicationStarter : IElevatedApplicationStarter
{
    public async Task<int> StartAsync(string path, string arguments = "", bool hideWindow = true, bool waitForExit = false, bool throwOnNonZeroCode = false, bool ignoreElevationIfAlreadyAdmin = false)
    {
        // UseShellExecute must be true for a Verb to take effect. The verb is empty, so no
        // elevation is requested, only when ignoreElevationIfAlreadyAdmin is set and this process
        // is already privileged.
        var processInfo = new ProcessStartInfo
        {
            FileName = path,
            WindowStyle = hideWindow ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal,
            Arguments = arguments,
            UseShellExecute = true,
            Verb = ignoreElevationIfAlreadyAdmin && Environment.IsPrivilegedProcess ? string.Empty : "runas" // Elevate process. Prompt UAC
        };
        using var process = new Process() { StartInfo = processInfo };
        process.Start();
        if (waitForExit)
        {
            await process.WaitForExitAsync();
            if (process.ExitCode != 0 & throwOnNonZeroCode)
            {
                throw new ProcessExecutionException(process.StartInfo.FileName, process.StartInfo.Arguments, process.ExitCode);
            }
            return process.ExitCode;
        }
        return 0;
    }
}
