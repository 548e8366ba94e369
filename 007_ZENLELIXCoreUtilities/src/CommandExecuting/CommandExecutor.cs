/*
 * Runs a string as cmd.exe's whole argument line, using a fixed System32 path and a hidden window,
 * and completes when that process exits.
 */
using System.Diagnostics;

namespace ZENLELIX.Core.Utilities.CommandExecuting;
internal class CommandExecutor : ICommandExecutor
{
    public async Task ExecuteAsync(string command, CancellationToken ct = default)
    {
        using Process process = new()
        {
            StartInfo =
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = "C:\\Windows\\system32\\cmd.exe",
                Arguments = command
            }
        };
        process.Start();
        // Cancelling ct ends only this wait; the started process keeps running.
        await process.WaitForExitAsync(ct);
    }
}
