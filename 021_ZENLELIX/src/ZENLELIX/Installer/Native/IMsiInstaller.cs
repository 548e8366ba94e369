namespace ZENLELIX.Installer.Native;

/// <summary>
///     Handles installing msi files using Windows Installer API.
///     <para>Refer to https://learn.microsoft.com/en-us/windows/win32/api/msi/ </para>
/// </summary>
public interface IMsiInstaller
{
    /// <summary>
    ///     Installs a msi.
    ///     Refer to following link for parameters:
    ///     https://learn.microsoft.com/en-us/windows/win32/msi/command-line-options#ivendor.
    /// </summary>
    /// <param name="msiPath">Path to the .msi file.</param>
    /// <param name="arguments">Command line arguments provided to msiexec.exe.</param>
    void Install(string msiPath, string arguments);

    /// <summary>
    ///     Uninstalls a product from Windows using Windows Installer Services.
    ///     <para>
    ///         Refer to
    ///         https://learn.microsoft.com/en-us/windows/win32/msi/command-line-options#uninstalling-a-product
    ///     </para>
    /// </summary>
    /// <param name="msiPath">Path to the .msi file.</param>
    void Uninstall(string msiPath);
}
