/*
 * Contract for requesting status from the clients that are currently connected.
 */
namespace ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;

public interface IActiveClientDiscoveryService
{
    Task RequestActiveClientStatuses();
}
