/*
 * Makes sure the hosts file maps a custom host name to the local loopback address, so the browser
 * can use that name as the sign-in redirect. An existing matching line is enough. Otherwise a
 * separate hosts configurator executable is started with elevation, and only if the runtime
 * settings say UAC rights are available. A Win32Exception from that start turns the UAC flag off,
 * so later calls return false at once instead of trying again. Any other exception reaches the
 * caller.
 */
using ZENLELIX.Assistant.RuntimeSettings;
using ZENLELIX.Core.Utilities.ElevatedStartup;

using Microsoft.Extensions.Logging;

using System.ComponentModel;
using System.Text.RegularExpressions;

namespace ZENLELIX.Assistant.Auth.Services;

internal class RedirectUriMapService : IRedirectUriMapService
{
    /// <summary>
    /// Environment.SystemDirectory is the Windows system folder, so this is the standard hosts file
    /// location under drivers\etc.
    /// </summary>
    private static string HOSTS_FILE_PATH = Path.Combine(Environment.SystemDirectory, @"drivers\etc\hosts");

    private readonly IElevatedApplicationStarter elevatedApplicationStarter;
    private readonly IRuntimeSettingsService runtimeSettingsService;
    private readonly ILogger<RedirectUriMapService> logger;

    public RedirectUriMapService(IElevatedApplicationStarter elevatedApplicationStarter,
                                 IRuntimeSettingsService runtimeSettingsService,
                                 ILogger<RedirectUriMapService> logger)
    {
        this.elevatedApplicationStarter = elevatedApplicationStarter;
        this.runtimeSettingsService = runtimeSettingsService;
        this.logger = logger;
    }

    public async Task<bool> TryConfigureRedirectUriMapAsync(string mapFromAddress, string mapToAddress)
    {
        if (await HasRedirectUriMap(mapFromAddress, mapToAddress))
        {
            return true;
        }

        if (!runtimeSettingsService.HasUacRights)
        {
            return false;
        }

        int resultCode = 0;
        try
        {

            // The two addresses are passed as separate command-line arguments, in the same order
            // as a hosts line: local address first, then the name.
            resultCode = await elevatedApplicationStarter.StartAsync("ZENLELIX.HostsConfigurator.exe", $"{mapFromAddress} {mapToAddress}", true, true, false);

        }
        catch (Win32Exception e)
        {
            logger.LogError(e, "Could not start HostsConfigurator");

            runtimeSettingsService.HasUacRights = false;
            return false;
        }

        // Only exit code 0 counts as success; any other code leaves the login on the plain
        // localhost redirect.
        return resultCode == 0;
    }

    private static async Task<bool> HasRedirectUriMap(string mapFromAddress, string mapToAddress)
    {
        if (!File.Exists(HOSTS_FILE_PATH))
        {
            return false;
        }

        var hostFileContent = await File.ReadAllTextAsync(HOSTS_FILE_PATH);

        // Multiline mode lets ^ and $ match each line, so one line holding just the two addresses
        // separated by whitespace is enough; surrounding spaces are allowed.
        return Regex.Matches(hostFileContent, $@"^\s*{mapFromAddress}\s+{mapToAddress}\s*$", RegexOptions.Multiline).Count > 0;
    }
}
