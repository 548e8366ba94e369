// Written by hand for this project in place of the type Microsoft.Windows.CsWin32 would generate
// (the generator is not served here); only what the code calls, values as the Windows SDK defines them.

namespace Windows.Win32.System.RestartManager;

/// <summary>
/// Progress callback of the Restart Manager (restartmanager.h RM_WRITE_STATUS_CALLBACK).
/// </summary>
[global::System.Runtime.InteropServices.UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Winapi)]
internal delegate void RM_WRITE_STATUS_CALLBACK(uint nPercentComplete);
