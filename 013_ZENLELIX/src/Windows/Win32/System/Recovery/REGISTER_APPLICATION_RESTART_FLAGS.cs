// Written by hand for this project in place of the type Microsoft.Windows.CsWin32 would generate
// (the generator is not served here); only what the code calls, values as the Windows SDK defines them.

namespace Windows.Win32.System.Recovery;

/// <summary>
/// Flags of RegisterApplicationRestart (winbase.h RESTART_NO_* values).
/// </summary>
[global::System.Flags]
internal enum REGISTER_APPLICATION_RESTART_FLAGS : uint
{
    /// <summary>
    /// No restriction.
    /// </summary>
    NONE = 0,
}
