/*
 * Sends a GetStatusNotification to each IPC client that is connected when the call runs, using the
 * server publisher. The set of connections is read from the IPC server once per call. The method
 * only sends requests and returns nothing.
 */
using ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.Installer.Communication;

internal class ActiveClientDiscoveryService : IActiveClientDiscoveryService
{
    private readonly IIpcServer m_ipcServer;
    private readonly IIpcServerPublisher<GetStatusNotification> m_ipcServerPublisher;

    public ActiveClientDiscoveryService(IIpcServer _ipcServer, IIpcServerPublisher<GetStatusNotification> _ipcServerPublisher)
    {
        m_ipcServer = _ipcServer;
        m_ipcServerPublisher = _ipcServerPublisher;
    }

    public async Task RequestActiveClientStatuses()
    {
        foreach (var connectionId in m_ipcServer.ConnectedClients)
        {
            // Each send is awaited before the next one starts, so a send that throws ends the loop
            // and the remaining clients get no request.
            await m_ipcServerPublisher.PublishAsync(new GetStatusNotification(), connectionId);
        }
    }
}
