/*
 * Starts the user's default web browser at a given URL, optionally through a proxy. The browser is
 * found in the registry in two steps: the ProgId chosen for http links under the current user's
 * UserChoice key, then that ProgId's shell open command under HKEY_CLASSES_ROOT. If the executable
 * name ends in firefox.exe, Firefox start settings are used; every other browser gets the Chromium
 * start settings. Failures, including a missing default browser, are raised inside
 * resultProvider.Try, which is given the FailedToStartBrowser code and message. The started
 * process is not waited on.
 */
using ZENLELIX.Assistant.Auth.Browser.SystemBrowsers;
using ZENLELIX.Assistant.Auth.Exceptions;
using ZENLELIX.Assistant.Auth.Interfaces;

using ZENLELIX.Core.Infrastructure.FluentResults;

using FluentResults;

using Microsoft.Extensions.Logging;
using Microsoft.Win32;

using System.Diagnostics;
using System.Text;

using CompositeFormat = System.Text.CompositeFormat;

namespace ZENLELIX.Assistant.Auth.Services;

internal class SystemBrowserFactory : ISystemBrowserFactory
{
    /// <summary>
    /// Parsed once into a CompositeFormat, so each lookup only fills in the ProgId.
    /// </summary>
    private static readonly CompositeFormat USER_CHOICE_BROWSER_COMMAND_KEY = CompositeFormat.Parse(@"{0}\shell\open\command");
    private const string USER_CHOICE_BROWSER_REG_PATH = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
    private const string USER_CHOICE_BROWSER_REG_KEY = "ProgId";

    private readonly FirefoxBrowserStartInfo firefoxBrowserStartInfo;
    private readonly ChromiumBrowserStartInfo chromiumBrowserStartInfo;
    private readonly ILogger<SystemBrowserFactory> logger;
    private readonly IResultProvider resultProvider;

    public SystemBrowserFactory(FirefoxBrowserStartInfo firefoxBrowserStartInfo,
                                ChromiumBrowserStartInfo chromiumBrowserStartInfo,
                                ILogger<SystemBrowserFactory> logger,
                                IResultProvider resultProvider)
    {
        this.firefoxBrowserStartInfo = firefoxBrowserStartInfo;
        this.chromiumBrowserStartInfo = chromiumBrowserStartInfo;
        this.logger = logger;
        this.resultProvider = resultProvider;
    }

    public Result StartSystemBrowser(string startUrl, Uri? proxyUri = null) => resultProvider.Try(() =>
    {
        var executablePath = GetDefaultBrowserExePath();

        logger.LogTrace("Starting default browser from {exePath} with proxy: {proxy}", executablePath, proxyUri);

        // A null path means either registry step found nothing; the DefaultBrowserNotFound thrown
        // here stays inside the resultProvider.Try wrapper.
        if (executablePath == null)
        {
            throw new DefaultBrowserNotFound();
        }

        ProcessStartInfo processStartInfo;

        // The match is case-insensitive and checks only the end of the path, so
        // "C:\Apps\FireFox.EXE" still selects the Firefox start info.
        if (executablePath?.EndsWith("firefox.exe", StringComparison.OrdinalIgnoreCase) == true)
        {
            processStartInfo = firefoxBrowserStartInfo.GetProcessStartInfo(executablePath, startUrl, proxyUri);
        }
        else
        {
            processStartInfo = chromiumBrowserStartInfo.GetProcessStartInfo(executablePath, startUrl, proxyUri);
        }

        // The returned Process is discarded; the browser runs independently of this call.
        _ = Process.Start(processStartInfo);

    }, "FailedToStartBrowser", "Could not start default browser");

    private static string? GetDefaultBrowserExePath()
    {
        string defaultBrowserProgId;
        using (var userChoiceKey = Registry.CurrentUser.OpenSubKey(USER_CHOICE_BROWSER_REG_PATH))
        {
            // Either a missing key or a missing ProgId value leaves this null, and the
            // null-forgiving operator only silences the compiler.
            defaultBrowserProgId = userChoiceKey?.GetValue(USER_CHOICE_BROWSER_REG_KEY)?.ToString()!;
        }

        // if user default browser hasn't been determined
        if (defaultBrowserProgId is null)
        {
            return null;
        }

        // using UserChoice key we can get Prog to find executable
        string browserExeCommand;
        // The key looked up is "<ProgId>\shell\open\command", and its default value (the null
        // name) holds the launch command.
        using (var browserExeKey = Registry.ClassesRoot.OpenSubKey(string.Format(null, USER_CHOICE_BROWSER_COMMAND_KEY, defaultBrowserProgId)))
        {
            browserExeCommand = browserExeKey?.GetValue(null)?.ToString()!;
        }

        // For a quoted command such as "\"C:\b\chrome.exe\" --arg \"%1\"", Trim removes the outer
        // quotes and Split keeps the text before the next quote, which is C:\b\chrome.exe.
        return browserExeCommand?.Trim('"').Split('"')[0];
    }
}
