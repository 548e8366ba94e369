/*
 * Exercises the IPC layer: a server that routes messages by connection id between real pipe
 * clients, the message serializer, and the handler that passes messages to subscribers. Client
 * builds its own container with an IPC client on the given pipe and a recorder for
 * GetStatusNotification. Each side therefore keeps its own MessageLog for the assertions to
 * compare.
 */
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Assistant.Messages;
using ZENLELIX.Core.InterProcessCommunication.Entities;
using ZENLELIX.Core.InterProcessCommunication.Extensions;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.InterProcessCommunication.MessageHandling;
using ZENLELIX.Core.InterProcessCommunication.Serialization;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Tests.Support;

namespace ZENLELIX.Tests.Ipc;

public class IpcTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

    private sealed class Client : IAsyncDisposable
    {
        public MessageLog Log { get; } = new();
        public ServiceProvider Services { get; }

        public Client(string pipeName)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton(Log);
            services.AddIpcClient(c => { c.PipeName = pipeName; c.AutoReconnect = false; });
            services.AddIpcSubscriber<RecordingSubscriber<GetStatusNotification>, GetStatusNotification>();
            Services = services.BuildServiceProvider();
        }

        public ValueTask DisposeAsync() => Services.DisposeAsync();
    }

    [Fact]
    public async Task Server_routes_by_connection_id_between_several_clients()
    {
        // A fresh pipe name per run keeps this server apart from those of other tests.
        var pipeName = "zenlelix-test-" + Guid.NewGuid().ToString("N");
        await using var server = new RecordingIpcServer(pipeName, s => s.AddIpcSubscriber<RecordingSubscriber<ProcessStartedNotification>, ProcessStartedNotification>());
        await server.Server.StartAsync();
        await using var clientA = new Client(pipeName);
        // Not declared with await using, because the test disposes it halfway through to watch the
        // server drop it.
        var clientB = new Client(pipeName);
        using var cts = new CancellationTokenSource(Timeout);

        // Two waits for the same id, begun before its client connects: both end when it does.
        var waitsForA = Task.WhenAll(server.Server.EnsureClientConnectedAsync("a", cts.Token), server.Server.EnsureClientConnectedAsync("a", cts.Token));
        await clientA.Services.GetRequiredService<IIpcClient>().ConnectAsync("a", cts.Token);
        await clientB.Services.GetRequiredService<IIpcClient>().ConnectAsync("b", cts.Token);
        await waitsForA;
        await server.Server.EnsureClientConnectedAsync("b", cts.Token);
        // Order() sorts the ids, so the assertion does not depend on the order the server lists
        // them in.
        Assert.Equal(["a", "b"], server.Server.ConnectedClients.Order());

        await server.PublishAsync(new GetStatusNotification(), "b");
        // A message for an id no client holds must reach neither client: clientA's log stays empty
        // and clientB's holds only its own message.
        await server.PublishAsync(new GetStatusNotification(), "unknown");
        await clientA.Services.GetRequiredService<IIpcClientPublisher<ProcessStartedNotification>>().PublishAsync(new("p", "Product", "1"));

        // Waits until each log holds one message; Single and Assert.Single then fail if another
        // arrived meanwhile.
        await clientB.Log.WaitForAsync(m => m.Count == 1, Timeout);
        var fromA = (await server.Log.WaitForAsync(m => m.Count == 1, Timeout)).Single();
        Assert.Equal("b", Assert.Single(clientB.Log.Snapshot()).ConnectionId);
        Assert.Empty(clientA.Log.Snapshot());
        // A message from a client is recorded under the id that client connected with.
        Assert.Equal(("a", "p"), (server.Log.Snapshot().Single().ConnectionId, ((ProcessStartedNotification)fromA).ProductId));

        // The server finds the leaving client by its connection and forgets only that id.
        await clientB.DisposeAsync();
        // The disconnect is noticed asynchronously, so the test polls instead of checking at once.
        await Poll.UntilAsync(() => !server.Server.IsClientConnected("b"), Timeout);
        Assert.Equal(["a"], server.Server.ConnectedClients);
    }

    [Fact]
    public void Serializer_round_trips_a_message_and_refuses_a_body_that_does_not_match_its_type()
    {
        var services = new ServiceCollection().AddLogging().AddIpcServer(_ => { }).BuildServiceProvider();
        var serializer = services.GetRequiredService<IPipeMessageSerializer>();

        // The second argument is the connection id carried with the message.
        var pipeMessage = serializer.Serialize(new StartUpdateNotification("http://localhost/Setup.exe", "id", "Product", "5", 42, commonLevel: "Expert"), "connection");
        Assert.True(serializer.TryDeserialize<StartUpdateNotification>(pipeMessage, out var update));
        Assert.Equal(("connection", "Expert", 42L), (pipeMessage.ConnectionId, update.CommonLevel, update.KnownContentLength));

        // An unknown property makes deserialization fail rather than being ignored.
        Assert.False(serializer.TryDeserialize(new PipeMessage(typeof(StartUpdateNotification), "{\"DownloadUri\":\"x\",\"Unexpected\":1}", "c"), out _));
        // A string where a number is expected fails as well.
        Assert.False(serializer.TryDeserialize(new PipeMessage(typeof(StartUpdateNotification), "{\"KnownContentLength\":\"many\"}", "c"), out _));
        // A message serialized as StartUpdateNotification is refused when read as another type.
        Assert.False(serializer.TryDeserialize<GetStatusNotification>(pipeMessage, out _));
    }

    [Fact]
    public async Task Handler_passes_a_message_to_its_subscriber_and_drops_one_without_subscriber()
    {
        var log = new MessageLog();
        var services = new ServiceCollection().AddLogging().AddSingleton(log).AddIpcServer(_ => { })
            .AddIpcSubscriber<RecordingSubscriber<GetStatusNotification>, GetStatusNotification>()
            .BuildServiceProvider();
        var handler = services.GetRequiredService<IIpcMessageHandler>();
        var serializer = services.GetRequiredService<IPipeMessageSerializer>();

        // AnotherInstanceStartedUpNotification has no subscriber here, so it must be dropped
        // without throwing and without a log entry.
        await handler.HandleMessageAsync(serializer.Serialize(new AnotherInstanceStartedUpNotification(), "first"));
        await handler.HandleMessageAsync(serializer.Serialize(new GetStatusNotification(), "second"));

        var entry = Assert.Single(log.Snapshot());
        Assert.IsType<GetStatusNotification>(entry.Message);
        // The recorded entry keeps the connection id set when the message was serialized.
        Assert.Equal("second", entry.ConnectionId);
    }
}
