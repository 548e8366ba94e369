/*
 * Server settings, holding only the pipe name that clients connect to.
 */
namespace ZENLELIX.Core.InterProcessCommunication.Configuration;

public class IpcServerConfiguration
{
    public string PipeName { get; set; } = "default-pipe";
}
