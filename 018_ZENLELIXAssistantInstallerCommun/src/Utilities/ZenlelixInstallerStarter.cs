/*
 * Launches Installer.exe through the elevated application starter, and skips elevation when the
 * process is already running as an administrator. The command line carries the connection id and
 * the telemetry client name and email, each quoted and escaped, followed by the proxy URI when one
 * is configured. The installer publisher calls this when its target connection id is not
 * connected.
 */
using System.Text.RegularExpressions;
using ZENLELIX.Assistant.Installer.Communication.Utilities.Interfaces;
using ZENLELIX.Core.Infrastructure.Monitoring.Definitions;
using ZENLELIX.Core.Infrastructure.Proxy;
using ZENLELIX.Core.Utilities.ElevatedStartup;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Assistant.Installer.Communication.Utilities;

internal class ZenlelixInstallerStarter : IZenlelixInstallerStarter
{
    private readonly IElevatedApplicationStarter m_elevatedApplicationStarter;
    private readonly IProxySettingsProvider m_proxySettingsProvider;
    private readonly ILogger<ZenlelixInstallerStarter> m_logger;
    private readonly IClientAwareTelemetry m_clientAwareTelemetry;

    public ZenlelixInstallerStarter(IElevatedApplicationStarter elevatedApplicationStarter, IProxySettingsProvider proxySettingsProvider,
        ILogger<ZenlelixInstallerStarter> logger, IClientAwareTelemetry clientAwareTelemetry)
    {
        m_elevatedApplicationStarter = elevatedApplicationStarter;
        m_proxySettingsProvider = proxySettingsProvider;
        m_logger = logger;
        m_clientAwareTelemetry = clientAwareTelemetry;
    }

    public async Task StartAsync(string connectionId)
    {
        var proxyUri = await m_proxySettingsProvider.GetProxyUriIfConfiguredAsync();
        m_logger.LogInformation($"Starting ZENLELIXInstaller connectionid: {connectionId}, proxyUri {proxyUri?.ToString()}");
        // The argument order is fixed. The proxy URI is neither quoted nor escaped, and when it is
        // null nothing follows the email except a trailing space.
        await m_elevatedApplicationStarter.StartAsync(@"Installer.exe",
            $@"""{EscapeArgument(connectionId)}"" ""{EscapeArgument(m_clientAwareTelemetry.ClientName)}"" ""{EscapeArgument(m_clientAwareTelemetry.ClientEmail)}"" {proxyUri?.ToString()}",
            ignoreElevationIfAlreadyAdmin: true);
    }

    /// <summary>
    /// Escapes a value so it survives inside double quotes on a Windows command line. Null or empty
    /// input is returned unchanged, and an interpolated null becomes an empty quoted pair.
    /// </summary>
    private static string EscapeArgument(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        // Each quote becomes a backslash-quote, and any backslashes directly before it are
        // doubled. For example, a"b becomes a\"b, and a\"b becomes a\\\"b.
        var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
        // Trailing backslashes are doubled so they cannot escape the closing quote that the caller
        // adds. For example, x\ becomes x\\.
        return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
    }
}
