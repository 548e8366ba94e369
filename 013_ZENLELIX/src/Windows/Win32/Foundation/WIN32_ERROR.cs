// Written by hand for this project in place of the type Microsoft.Windows.CsWin32 would generate
// (the generator is not served here); only what the code calls, values as the Windows SDK defines them.

namespace Windows.Win32.Foundation;

/// <summary>
/// Win32 error code (winerror.h) as returned by Restart Manager; the code names none of its values.
/// </summary>
internal enum WIN32_ERROR : uint
{
}
