// Written by hand for this project in place of the type Microsoft.Windows.CsWin32 would generate
// (the generator is not served here); only what the code calls, values as the Windows SDK defines them.

namespace Windows.Win32.Foundation;

internal readonly struct HANDLE
{
    internal readonly nint Value;
}
