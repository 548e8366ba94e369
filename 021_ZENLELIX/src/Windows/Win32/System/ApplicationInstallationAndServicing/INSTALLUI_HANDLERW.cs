// Written by hand for this project in place of the type Microsoft.Windows.CsWin32 would generate
// (the generator is not served here); only what the code calls, values as the Windows SDK defines them.

namespace Windows.Win32.System.ApplicationInstallationAndServicing;

/// <summary>
/// External user interface callback of the Windows Installer (msi.h INSTALLUI_HANDLERW).
/// </summary>
[global::System.Runtime.InteropServices.UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Winapi)]
internal unsafe delegate int INSTALLUI_HANDLERW(void* pvContext, uint iMessageType, global::Windows.Win32.Foundation.PCWSTR szMessage);
