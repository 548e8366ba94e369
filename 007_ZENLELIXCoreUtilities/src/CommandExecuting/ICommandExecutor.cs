/*
 * Contract for running a command string and awaiting the process's exit.
 */
namespace ZENLELIX.Core.Utilities.CommandExecuting;
public interface ICommandExecutor
{
    Task ExecuteAsync(string arguments, CancellationToken ct = default);
}
