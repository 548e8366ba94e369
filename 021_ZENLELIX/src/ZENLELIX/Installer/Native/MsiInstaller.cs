using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.ApplicationInstallationAndServicing;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Native.Exceptions;
using Microsoft.Extensions.Logging;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;

namespace ZENLELIX.Installer.Native;

/// <inheritdoc cref="IMsiInstaller"/>
public class MsiInstaller : IMsiInstaller
{
    // ReSharper disable once InconsistentNaming
    private static readonly CompositeFormat INSTALLATION_LOG_FILENAME_PREFIX =
        CompositeFormat.Parse("ZenleLixAssistant-{0}-{1}.log");

    /// <inheritdoc />
    public MsiInstaller(IIpcClientPublisher<ProgressNotification> _progressNotifier, ILogger<MsiInstaller> _logger)
    {
        // The publisher receives one message per action start and one per progress step; the
        // messages come from whichever thread the installer uses to call the UI handler.
        _nativeProgressNotifier = _progressNotifier;
        _loggingManager = _logger;
        // Placeholder maximum only; Install resets it to zero, so no percentage is computed until
        // a progress reset message supplies the real total.
        _currentMaximumProgress = 100;
        _currentAction = string.Empty;
    }

    /// <summary>
    /// Captures each number that follows a "digit: " field label, so "1: 0 2: 1500" yields 0 and
    /// 1500.
    /// </summary>
    private static Regex _installationProgressRegex = new(@"(?<=\d:\s)\s*(\d+)", RegexOptions.Compiled);
    private const string UNINSTALL_ARGUMENTS = "REMOVE=ALL";
    private IIpcClientPublisher<ProgressNotification> _nativeProgressNotifier;
    private ILogger<MsiInstaller> _loggingManager;
    private long _currentProgress;
    private long _currentMaximumProgress;
    private int _currentCalculatedProgress;
    private string _currentAction;

    /// <inheritdoc/>
    public void Uninstall(string msiPath)
    {
        // Uninstall is a normal product install run with REMOVE=ALL, so it shares the same
        // logging, progress and failure handling.
        Install(msiPath, UNINSTALL_ARGUMENTS);
    }

    /// <inheritdoc/>
    public unsafe void Install(string msiPath, string arguments)
    {
        // Progress state is per call, so totals left from a previous install on this singleton are
        // cleared before the new run starts.
        _currentProgress = 0;
        _currentMaximumProgress = 0;
        _currentCalculatedProgress = 0;

        // Set the user interface level to none, showing only source resolution
        INSTALLUILEVEL previousUiLevel = PInvoke.MsiSetInternalUI(INSTALLUILEVEL.INSTALLUILEVEL_NONE | INSTALLUILEVEL.INSTALLUILEVEL_SOURCERESONLY, null);

        // The delegate is held in a local so the garbage collector cannot reclaim it while native
        // code still has its function pointer; the KeepAlive in the finally block extends that
        // lifetime to the end of the install.
        INSTALLUI_HANDLERW uiHandler = HandleEvents;
        INSTALLUI_HANDLERW? previousExternalUiHandler = null;
        try
        {
            // Set the external user interface for progress and source resolution
            previousExternalUiHandler = PInvoke.MsiSetExternalUIW(
                uiHandler,
                uint.MaxValue,
                null);

            // The three strings stay pinned only inside this block, so every native call that
            // reads those pointers has to happen here.
            unsafe
            {
                fixed (char* pMsiPath = msiPath)
                fixed (char* pArguments = arguments)
                fixed (char* pLoggingPath = GetInstallationLogPath(msiPath))
                {
                    // Logging has to be enabled before MsiInstallProduct, because the log setting
                    // only applies to installations started after it.
                    PInvoke.MsiEnableLog(
                        INSTALLLOGMODE.INSTALLLOGMODE_FATALEXIT |
                        INSTALLLOGMODE.INSTALLLOGMODE_ERROR |
                        INSTALLLOGMODE.INSTALLLOGMODE_WARNING |
                        INSTALLLOGMODE.INSTALLLOGMODE_USER |
                        INSTALLLOGMODE.INSTALLLOGMODE_INFO |
                        INSTALLLOGMODE.INSTALLLOGMODE_RESOLVESOURCE |
                        INSTALLLOGMODE.INSTALLLOGMODE_OUTOFDISKSPACE |
                        INSTALLLOGMODE.INSTALLLOGMODE_ACTIONSTART |
                        INSTALLLOGMODE.INSTALLLOGMODE_ACTIONDATA |
                        INSTALLLOGMODE.INSTALLLOGMODE_PROPERTYDUMP |
                        INSTALLLOGMODE.INSTALLLOGMODE_COMMONDATA, new PCWSTR(pLoggingPath), 0u);

                    // Install the package
                    uint returnCode = PInvoke.MsiInstallProduct(new PCWSTR(pMsiPath), new PCWSTR(pArguments));

                    // Success, including the success codes that ask for or start a reboot
                    // (3010, 1641), returns; any other result is a failure.
                    if (returnCode is not (0u or 3010u or 1641u))
                    {
                        throw new InstallationFailedException(returnCode, msiPath);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged here and then rethrown unchanged, so callers still receive the
            // original exception and must handle it.
            _loggingManager.LogError(ex, ex.Message);
            throw;
        }
        finally
        {
            // The previous external handler is restored, or none when registration returned none,
            // so this handler is never left registered; the internal UI level is always restored,
            // so process-wide installer UI state is left as it was found.
            PInvoke.MsiSetExternalUIW(previousExternalUiHandler!, 0u, null);

            PInvoke.MsiSetInternalUI(previousUiLevel, null);
            GC.KeepAlive(uiHandler);
        }
    }

    /// <summary>
    /// Native installer callback. Returning 0 lets the installer do its default processing for
    /// every message type.
    /// </summary>
    private unsafe int HandleEvents(void* _context, uint messageType, PCWSTR message)
    {
        const int MOCK_ACTION_LOGGING_CALLBACK_RESULT = 0;

        INSTALLMESSAGE eventType = (INSTALLMESSAGE)messageType;
        try
        {
            switch (eventType)
            {
                case INSTALLMESSAGE.INSTALLMESSAGE_ACTIONSTART:
                    // The action name is kept so later progress messages can be published under
                    // the current action.
                    _currentAction = message.ToString();
                    _ = _nativeProgressNotifier.PublishAsync(
                        new ProgressNotification(_currentAction, _currentCalculatedProgress));
                    break;

                case INSTALLMESSAGE.INSTALLMESSAGE_PROGRESS:
                    if (!TryParseProgressString(message.ToString(), out var progressMessageData))
                    {
                        break;
                    }

                    // Only field 1 is examined: 0 resets the gauge with field 2 as the new total,
                    // 2 adds field 2 as the ticks just completed, and any other type is ignored.
                    switch (progressMessageData[0])
                    {
                        case 0:
                            _currentProgress = 0;
                            _currentMaximumProgress = progressMessageData[1];
                            break;
                        case 2:
                            _currentProgress += progressMessageData[1];
                            if (_currentMaximumProgress != 0)
                            {
                                // For example, 750 ticks done out of a total of 3000 gives 25.
                                _currentCalculatedProgress = (int)(_currentProgress * 100 / _currentMaximumProgress);
                                // Values outside 0 to 100 are dropped rather than clamped, so
                                // overshooting ticks produce no notification.
                                if (_currentCalculatedProgress is >= 0 and <= 100)
                                {
                                    _ = _nativeProgressNotifier.PublishAsync(
                                        new ProgressNotification(_currentAction, _currentCalculatedProgress));
                                }
                            }

                            break;
                    }

                    break;
            }
        }
        catch (Exception ex)
        {
            // Rethrowing here sends the exception back across the native callback boundary.
            _loggingManager.LogError(ex, ex.Message);
            throw;
        }

        return MOCK_ACTION_LOGGING_CALLBACK_RESULT;
    }

    /// <summary>
    ///     Tries to parse progress message.
    /// </summary>
    /// <param name="installMessageProgress">The raw progress message.</param>
    /// <param name="progressBarMessageArray">The progress bar message data.</param>
    /// <returns>
    ///     <see langword="true" /> if the <paramref name="installMessageProgress" />
    ///     can be parsed into valid progress bar data.
    ///     <see langword="false" /> if parsing fails or does not find valid values.
    /// </returns>
    private static bool TryParseProgressString(
        string installMessageProgress,
        out long[] progressBarMessageArray)
    {
        progressBarMessageArray = Array.Empty<long>();
        MatchCollection progressMatches = _installationProgressRegex.Matches(installMessageProgress);

        // Fewer than two numbers means there is no message type and value pair, so the message is
        // ignored.
        if (progressMatches.Count < 2)
        {
            return false;
        }

        // long.Parse cannot fail on these matches, because the regex captures only decimal digits;
        // the culture is not fixed, though, so the parse follows the current culture.
        progressBarMessageArray = progressMatches.Select(match => long.Parse(match.Value)).ToArray();
        return true;
    }

    /// <summary>
    ///     Get the path to the installation log for the specified msi.
    /// </summary>
    /// <param name="msiFilePath">Path to the msi file.</param>
    /// <returns>The full path to the installation log for the specified msi.</returns>
    private static string GetInstallationLogPath( string msiFilePath)
    {
        // The second-resolution timestamp keeps log names distinct between runs, for example
        // ZenleLixAssistant-20240101120000-Setup.log; two installs of the same file within one
        // second would share a log name.
        return Path.Combine(Path.GetTempPath(), string.Format(CultureInfo.InvariantCulture,INSTALLATION_LOG_FILENAME_PREFIX,
            DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
            Path.GetFileNameWithoutExtension(msiFilePath)));
    }
}
