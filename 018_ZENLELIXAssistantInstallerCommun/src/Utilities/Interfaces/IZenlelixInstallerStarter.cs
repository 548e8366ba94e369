/*
 * Contract for launching an installer process bound to one connection id.
 */
namespace ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;

internal interface IZenlelixInstallerStarter
{
    Task StartAsync(string connectionId);
}
