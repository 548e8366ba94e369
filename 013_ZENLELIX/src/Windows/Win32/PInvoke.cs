/*
 * Declares two native Windows entry points, RegisterApplicationRestart in KERNEL32 and RmShutdown
 * in rstrtmgr, each loaded only from System32. It also adds a string overload of
 * RegisterApplicationRestart that pins the managed string and passes its address to the
 * pointer-based declaration.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.System.Recovery;
using Windows.Win32.System.RestartManager;

namespace Windows.Win32;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal static class PInvoke
{
    /// <summary>
    /// Failure comes back as the HRESULT return value; no last-error code is captured.
    /// </summary>
    [DllImport("KERNEL32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows6.0.6000")]
    internal static extern global::Windows.Win32.Foundation.HRESULT RegisterApplicationRestart(global::Windows.Win32.Foundation.PCWSTR pwzCommandline, global::Windows.Win32.System.Recovery.REGISTER_APPLICATION_RESTART_FLAGS dwFlags);

    /// <summary>
    /// Status reports go through the callback while the call runs; the outcome is the returned
    /// WIN32_ERROR code.
    /// </summary>
    [DllImport("rstrtmgr.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows6.0.6000")]
    internal static extern global::Windows.Win32.Foundation.WIN32_ERROR RmShutdown(uint dwSessionHandle, uint lActionFlags, global::Windows.Win32.System.RestartManager.RM_WRITE_STATUS_CALLBACK fnStatus);

    /// <inheritdoc cref="RegisterApplicationRestart(global::Windows.Win32.Foundation.PCWSTR, REGISTER_APPLICATION_RESTART_FLAGS)" />
    [SupportedOSPlatform("windows6.0.6000")]
    internal static unsafe global::Windows.Win32.Foundation.HRESULT RegisterApplicationRestart(string pwzCommandline, global::Windows.Win32.System.Recovery.REGISTER_APPLICATION_RESTART_FLAGS dwFlags)
    {
        // Pinning stops the garbage collector moving the string while native code reads it; a null
        // string yields a null pointer.
        fixed (char* pwzCommandlineLocal = pwzCommandline)
        {
            global::Windows.Win32.Foundation.HRESULT __result = RegisterApplicationRestart((global::Windows.Win32.Foundation.PCWSTR)pwzCommandlineLocal, dwFlags);

            // Returning inside the fixed block keeps the pin only for the length of the native
            // call.
            return __result;
        }
    }
}
