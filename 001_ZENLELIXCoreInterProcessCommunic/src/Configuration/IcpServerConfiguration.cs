namespace ZENLELIX.Core.InterProcessCommunication.Configuration;

public class IcpServerConfiguration
{
    public string PipeName { get; set; } = "default-pipe";
}
