/*
 * Declares the Windows Installer entry points used by MsiInstaller and MsiProductGuidProvider,
 * plus CloseHandle. Each string overload pins its arguments and forwards the pointers as PCWSTR to
 * the matching import. It returns the native result unchanged. Results are raw Win32 codes, and no
 * method here checks them. MsiEnableLog goes through a PCWSTR overload to the import renamed
 * MsiEnableLogNative.
 */
namespace Windows.Win32;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal static class PInvoke
{
    /// <summary>
    /// SetLastError makes the marshaller save the native error, so Marshal.GetLastWin32Error can
    /// read it after a FALSE result. The msi.dll imports below do not set it, so their failures
    /// show only through return codes.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImportAttribute("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows5.0")]
    internal static extern global::Windows.Win32.Foundation.BOOL CloseHandle(global::Windows.Win32.Foundation.HANDLE hObject);

    /// <summary>
    /// Returns the previous UI level so a caller can restore it afterwards; the setting applies to
    /// the whole process.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("msi.dll", ExactSpelling = true)]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static extern unsafe global::Windows.Win32.System.ApplicationInstallationAndServicing.INSTALLUILEVEL MsiSetInternalUI([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.I4)] global::Windows.Win32.System.ApplicationInstallationAndServicing.INSTALLUILEVEL dwUILevel, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Foundation.HWND* phWnd);

    /// <summary>
    /// The delegate is marshalled as a native function pointer, which stays valid only while the
    /// managed delegate is reachable, so the caller must hold a reference until the handler is
    /// replaced. The previous handler is returned so it can be put back.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("msi.dll", ExactSpelling = true)]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static extern unsafe global::Windows.Win32.System.ApplicationInstallationAndServicing.INSTALLUI_HANDLERW MsiSetExternalUIW([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.FunctionPtr)] global::Windows.Win32.System.ApplicationInstallationAndServicing.INSTALLUI_HANDLERW puiHandler, uint dwMessageFilter, [global::System.Runtime.InteropServices.Optional] void* pvContext);

    /// <summary>
    /// EntryPoint binds the wide-character export while the C# name drops the W suffix;
    /// ExactSpelling stops the runtime from probing other name variants.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("msi.dll", EntryPoint = "MsiInstallProductW", ExactSpelling = true)]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static extern uint MsiInstallProduct(global::Windows.Win32.Foundation.PCWSTR szPackagePath, global::Windows.Win32.Foundation.PCWSTR szCommandLine);

    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static unsafe uint MsiInstallProduct(string szPackagePath, string szCommandLine)
    {
        // Pinning holds each string in place for this call only, and a null string yields a null
        // pointer. Native code must not keep the pointers after the block ends.
        fixed (char* szCommandLineLocal = szCommandLine)
        fixed (char* szPackagePathLocal = szPackagePath)
        {
            return MsiInstallProduct(szPackagePathLocal, szCommandLineLocal);
        }
    }

    [global::System.Runtime.InteropServices.DllImport("msi.dll", EntryPoint = "MsiGetProductInfoW", ExactSpelling = true)]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static extern unsafe uint MsiGetProductInfo(global::Windows.Win32.Foundation.PCWSTR szProduct, global::Windows.Win32.Foundation.PCWSTR szAttribute, global::Windows.Win32.Foundation.PWSTR lpValueBuf, [global::System.Runtime.InteropServices.Optional] uint* pcchValueBuf);

    /// <summary>
    /// Only the two input strings are pinned here; the caller must already have pinned the output
    /// buffer and its length pointer, as GetMsiProperty does.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static unsafe uint MsiGetProductInfo(string szProduct, string szAttribute, global::Windows.Win32.Foundation.PWSTR lpValueBuf, uint* pcchValueBuf)
    {
        fixed (char* szAttributeLocal = szAttribute)
        fixed (char* szProductLocal = szProduct)
        {
            return MsiGetProductInfo(szProductLocal, szAttributeLocal, lpValueBuf, pcchValueBuf);
        }
    }

    /// <summary>
    /// Writes the product code at iProductIndex into lpProductBuf, so the buffer must hold a
    /// product code plus its terminator. Callers step the index upward until a nonzero result.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("msi.dll", EntryPoint = "MsiEnumProductsW", ExactSpelling = true)]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static extern uint MsiEnumProducts(uint iProductIndex, global::Windows.Win32.Foundation.PWSTR lpProductBuf);

    /// <summary>
    /// Imported under a separate name so the MsiEnableLog overloads can use the native name without
    /// clashing.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("msi.dll", EntryPoint = "MsiEnableLogW", ExactSpelling = true)]
    [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
    internal static extern uint MsiEnableLogNative([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] global::Windows.Win32.System.ApplicationInstallationAndServicing.INSTALLLOGMODE dwLogMode, global::Windows.Win32.Foundation.PCWSTR szLogFile, uint dwLogAttributes);

    /// <summary>
    /// szLogFileLocal converts implicitly to PCWSTR, so the call resolves to the overload below and
    /// does not recurse.
    /// </summary>
    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static unsafe uint MsiEnableLog([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] global::Windows.Win32.System.ApplicationInstallationAndServicing.INSTALLLOGMODE dwLogMode, string szLogFile, uint dwLogAttributes)
    {
        fixed (char* szLogFileLocal = szLogFile)
        {
            return MsiEnableLog(dwLogMode, szLogFileLocal, dwLogAttributes);
        }
    }

    [global::System.Runtime.Versioning.SupportedOSPlatform("windows8.0")]
    internal static uint MsiEnableLog([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U4)] global::Windows.Win32.System.ApplicationInstallationAndServicing.INSTALLLOGMODE dwLogMode, global::Windows.Win32.Foundation.PCWSTR szLogFile, uint dwLogAttributes)
    {
        return MsiEnableLogNative(dwLogMode, szLogFile, dwLogAttributes);
    }
}
