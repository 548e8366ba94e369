// Written by hand for this project in place of the type Microsoft.Windows.CsWin32 would generate
// (the generator is not served here); only what the code calls, values as the Windows SDK defines them.

namespace Windows.Win32.System.ApplicationInstallationAndServicing;

/// <summary>
/// User interface level of the Windows Installer; the low values are levels and the high ones
/// are flags combined with them.
/// </summary>
[global::System.Flags]
internal enum INSTALLUILEVEL
{
    /// <summary>
    /// Completely silent installation.
    /// </summary>
    INSTALLUILEVEL_NONE = 2,
    /// <summary>
    /// Only the source resolution dialogs are shown.
    /// </summary>
    INSTALLUILEVEL_SOURCERESONLY = 256,
}
