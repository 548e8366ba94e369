using ZENLELIX.Installer.Messages;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.Installer.Communication.Subscribers;

/// <summary>
/// Forwards installer progress to the app's internal Progress channel; HasInstallationProgress
/// tells whether InstallationProgress carries a value.
/// </summary>
public class ProgressNotificationSubscriber : IIpcSubscriber<ProgressNotification>
{
    private readonly IPublisher<Progress> m_installationCompletedPublisher;

    public ProgressNotificationSubscriber(IPublisher<Progress> _installationCompletedPublisher)
    {
        m_installationCompletedPublisher = _installationCompletedPublisher;
    }
    public async Task OnMessageReceivedAsync(ProgressNotification message, string connectionId)
    {
        await m_installationCompletedPublisher.PublishAsync(new Progress(connectionId,
            message.InstallationStep,
            message.InstallationPhase,
            message.HasInstallationProgress,
            message.InstallationProgress));
    }
}
