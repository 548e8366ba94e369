/*
 * Publishes a message of type T to one installer client over IPC, starting the IPC server and the
 * installer process when they are needed. If the server is not started, it is started first. If
 * the client is not connected, the call either throws ClientNotConnectedException, when an active
 * connection is required, or launches the installer and waits a configured time for it to connect.
 * All steps run inside m_resultProvider.TryAsync with the error code
 * FailedToPublishInstallerMessage.
 */
using ZENLELIX.Assistant.Installer.Communication.Exceptions;
using ZENLELIX.Assistant.Installer.Communication.Interfaces;
using ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;
using ZENLELIX.Assistant.Settings;
using ZENLELIX.Core.Infrastructure.FluentResults;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using FluentResults;
using Microsoft.Extensions.Options;

namespace ZENLELIX.Assistant.Installer.Communication;

internal class ZenlelixInstallerPublisher<T> : IZenlelixInstallerPublisher<T> where T : class
{
    private readonly IIpcServer m_ipcServer;
    private readonly IZenlelixInstallerStarter m_zenlelixInstallerStarter;
    private readonly IIpcServerPublisher<T> m_ipcServerPublisher;
    private readonly IOptions<IpcServerSettings> m_ipcServerConfiguration;
    private readonly IResultProvider m_resultProvider;

    public ZenlelixInstallerPublisher(IIpcServer _ipcServer, IZenlelixInstallerStarter _zenlelixInstallerStarter, IIpcServerPublisher<T> _ipcServerPublisher,
        IOptions<IpcServerSettings> _ipcServerConfiguration, IResultProvider _resultProvider)
    {
        m_ipcServer = _ipcServer;
        m_zenlelixInstallerStarter = _zenlelixInstallerStarter;
        m_ipcServerPublisher = _ipcServerPublisher;
        m_ipcServerConfiguration = _ipcServerConfiguration;
        m_resultProvider = _resultProvider;
    }

    public async Task<Result> PublishAsync(T message, string connectionId, bool requireActiveConnection = false)
    {
        return await m_resultProvider.TryAsync(async () =>
        {
            // The server is started lazily on the first publish, so the connection checks below
            // run against a running server.
            if (!m_ipcServer.IsStarted)
            {
                await m_ipcServer.StartAsync();
            }

            // start zenlelix installer if not already connected
            if (!m_ipcServer.IsClientConnected(connectionId))
            {
                // When an active connection is required, a missing client is an error rather than
                // a reason to launch the installer.
                if (requireActiveConnection)
                {
                    throw new ClientNotConnectedException(connectionId, typeof(T));
                }
                
                await m_zenlelixInstallerStarter.StartAsync(connectionId);

                // The wait comes from WaitForClientConnectS in seconds; for example, 30 gives a
                // token that cancels after 30 seconds.
                using var connectTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(m_ipcServerConfiguration.Value.WaitForClientConnectS));
                await m_ipcServer.EnsureClientConnectedAsync(connectionId, connectTimeout.Token);
            }

            // This point is reached only when the client was already connected or connected within
            // the wait.
            await m_ipcServerPublisher.PublishAsync(message, connectionId);
        }, "FailedToPublishInstallerMessage","Could not publish Installer messsage");
    }
}
