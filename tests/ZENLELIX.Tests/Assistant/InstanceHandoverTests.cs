/*
 * Two hosts share one pipe name and play a running Assistant and a later start of it. The second
 * host connects as a client, publishes a plain start notice and then one with a product name and
 * version, and disconnects. The first host must relay both to its messenger in that order.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Assistant.Messaging.Messages;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Assistant;

public class InstanceHandoverTests
{
    [Fact]
    public async Task A_second_start_hands_its_custom_uri_to_the_running_Assistant()
    {
        // A fresh name keeps this pair of hosts apart from the hosts of other tests.
        var pipeName = "zenlelix-test-" + Guid.NewGuid().ToString("N");
        await using var running = AssistantHost.Build(pipeName);
        await running.GetRequiredService<IIpcServer>().StartAsync();
        await using var second = AssistantHost.Build(pipeName);
        using var messenger = new MessengerLog().Listen<AnotherInstanceStartedUp>().Listen<AnotherInstanceStartedUpWithCustomUriParameters>();

        // What the second start sends before it exits.
        var client = second.GetRequiredService<IIpcClient>();
        await client.ConnectAsync(Guid.NewGuid().ToString());
        await second.GetRequiredService<IIpcClientPublisher<AnotherInstanceStartedUpNotification>>().PublishAsync(new());
        await second.GetRequiredService<IIpcClientPublisher<AnotherInstanceStartedUpWithCustomUriParametersNotification>>().PublishAsync(new("Product", "2026.1"));
        await client.DisconnectAsync();

        // Waiting for exactly two messages and then reading them by index also checks their order.
        var messages = await messenger.WaitForAsync(m => m.Count == 2, TimeSpan.FromSeconds(20));
        Assert.IsType<AnotherInstanceStartedUp>(messages[0]);
        var withUri = Assert.IsType<AnotherInstanceStartedUpWithCustomUriParameters>(messages[1]);
        Assert.Equal(("Product", "2026.1"), (withUri.ProductName, withUri.ProductVersion));
    }
}
