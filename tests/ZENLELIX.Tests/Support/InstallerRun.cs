using System.Diagnostics;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ZENLELIX.Core.InterProcessCommunication.Extensions;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Tests.Support;

/// <summary>
/// Tests that start the built Installer share its pipe name, so they never run side by side.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class InstallerPipeCollection
{
    public const string Name = "Installer pipe";
}

/// <summary>
/// One run of a program built beside the tests, with its output drained.
/// </summary>
public sealed class ProgramRun : IDisposable
{
    private readonly StringBuilder _output = new();

    public Process Process { get; }

    public string Output
    {
        get { lock (_output) { return _output.ToString(); } }
    }

    public ProgramRun(string programName, string? workingDirectory, params string[] args)
    {
        var startInfo = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? programName + ".exe" : programName))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = workingDirectory ?? AppContext.BaseDirectory,
        };
        foreach (var arg in args)
        {
            startInfo.ArgumentList.Add(arg);
        }

        Process = Process.Start(startInfo)!;
        Process.OutputDataReceived += (_, e) => { lock (_output) { _output.AppendLine(e.Data); } };
        Process.ErrorDataReceived += (_, e) => { lock (_output) { _output.AppendLine(e.Data); } };
        Process.BeginOutputReadLine();
        Process.BeginErrorReadLine();
    }

    public async Task<bool> ExitsWithinAsync(TimeSpan timeout)
    {
        using var cts = new CancellationTokenSource(timeout);
        try
        {
            await Process.WaitForExitAsync(cts.Token);
            return true;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        if (!Process.HasExited)
        {
            Process.Kill(entireProcessTree: true);
        }
        Process.Dispose();
    }
}

/// <summary>
/// The Assistant's side of the installer pipe: the IPC server with subscribers that record what
/// arrives.
/// </summary>
public sealed class RecordingIpcServer : IAsyncDisposable
{
    public MessageLog Log { get; } = new();

    public ServiceProvider Services { get; }

    public IIpcServer Server => Services.GetRequiredService<IIpcServer>();

    /// <summary>
    /// The pipe the built Installer connects to, as its appsettings.json names it.
    /// </summary>
    public static string InstallerPipeName => new ConfigurationBuilder()
        .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
        .Build()["IpcClientSettings:PipeName"]!;

    public RecordingIpcServer(string pipeName, Action<IServiceCollection> subscribers)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton(Log);
        services.AddIpcServer(c => c.PipeName = pipeName);
        subscribers(services);
        Services = services.BuildServiceProvider();
    }

    public Task PublishAsync<T>(T message, string connectionId) where T : class
        => Services.GetRequiredService<IIpcServerPublisher<T>>().PublishAsync(message, connectionId);

    public async ValueTask DisposeAsync() => await Services.DisposeAsync();
}
