/*
 * Relays installer progress notifications received over IPC to the assistant's messaging as
 * Progress messages. Each one is tagged with the sender's connection id. The step, phase,
 * has-progress flag and progress value are passed on unchanged.
 */
using ZENLELIX.Installer.Messages;
using ZENLELIX.Assistant.Messaging;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Assistant.Installer.Communication.Subscribers;

public class ProgressNotificationSubscriber : IIpcSubscriber<ProgressNotification>
{
    private readonly IPublisher<Progress> m_progressPublisher;

    public ProgressNotificationSubscriber(IPublisher<Progress> _progressPublisher)
    {
        m_progressPublisher = _progressPublisher;
    }
    public async Task OnMessageReceivedAsync(ProgressNotification message, string connectionId)
    {
        // Both progress fields are copied whatever the flag says. This class does no check or
        // conversion on them.
        await m_progressPublisher.PublishAsync(new Progress(connectionId,
            message.InstallationStep,
            message.InstallationPhase,
            message.HasInstallationProgress,
            message.InstallationProgress));
    }
}
