/*
 * Notifies the IPC peer that another instance has started up, and forwards the custom URI protocol
 * and query when the startup arguments carry one. NotifyStartupAsync opens a connection, publishes
 * the plain notification, publishes the URI notification only if one was parsed, and then
 * disconnects, so both publishes happen between ConnectAsync and DisconnectAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Assistant.UI.Extensions;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.UI.Services;

internal class AnotherInstancePipeClient : IAnotherInstancePipeClient
{
    private readonly IIpcClient _ipcClient;
    
    private readonly IIpcClientPublisher<AnotherInstanceStartedUpNotification> _ipcClientPublisher;
    
    private readonly IIpcClientPublisher<AnotherInstanceStartedUpWithCustomUriParametersNotification> _ipcClientPublisherWithParameters;
    
    public AnotherInstancePipeClient(IIpcClient ipcClient, IIpcClientPublisher<AnotherInstanceStartedUpNotification> ipcClientPublisher, IIpcClientPublisher<AnotherInstanceStartedUpWithCustomUriParametersNotification> ipcClientPublisherWithParameters)
    {
        _ipcClient = ipcClient;
        _ipcClientPublisher = ipcClientPublisher;
        _ipcClientPublisherWithParameters = ipcClientPublisherWithParameters;
    }

    public async Task NotifyStartupAsync(StartupEventArgs e, CancellationToken ct = default)
    {
        // Each call connects with a freshly generated GUID string, so no two startups pass the
        // same value.
        await _ipcClient.ConnectAsync(Guid.NewGuid().ToString(), ct);
        try
        {
            await _ipcClientPublisher.PublishAsync(new AnotherInstanceStartedUpNotification(), ct);

            // When the arguments hold no URI parameter, only the plain notification is sent.
            if (e.TryGetUriParameter(out var protocol, out var query))
            {
                await _ipcClientPublisherWithParameters.PublishAsync(new AnotherInstanceStartedUpWithCustomUriParametersNotification(protocol, query), ct);
            }
        }
        finally
        {
            // Disconnect runs even if a publish throws or is cancelled.
            await _ipcClient.DisconnectAsync(ct);
        }
    }
}
