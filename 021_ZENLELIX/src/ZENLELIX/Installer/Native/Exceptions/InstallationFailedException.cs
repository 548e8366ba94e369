using System;

namespace ZENLELIX.Installer.Native.Exceptions;

/// <summary>
/// Exception thrown when installation has failed. ALso contains exception specific values such as the .msix file path and the return code.
/// </summary>
public class InstallationFailedException : Exception
{
    /// <summary>
    /// Initializes a new instance of <see cref="InstallationFailedException"/>.
    /// </summary>
    public InstallationFailedException() { }

    /// <summary>
    /// Initializes a new instance of <see cref="InstallationFailedException"/>.
    /// </summary>
    /// <param name="message">Exception message.</param>
    public InstallationFailedException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of <see cref="InstallationFailedException"/>.
    /// </summary>
    /// <param name="message">Exception message.</param>
    /// <param name="inner">Inner exception.</param>
    public InstallationFailedException(string message, Exception inner) : base(message, inner) { }

    /// <summary>
    /// Initializes a new instance of <see cref="InstallationFailedException"/>.
    /// </summary>
    /// <param name="returnCode">Return upon unsuccessful installation. This is a Win32 Return code.</param>
    /// <param name="msiPath">The full directory path of the package that was attempted to be installed.</param>
    public InstallationFailedException(uint returnCode, string msiPath) : base($"Installation failed. Return Code: {returnCode}, .msix file: {msiPath}")
    {
        // Keeping the native code and the path as properties lets callers act on the failure
        // without parsing the message text.
        this.ReturnCode = returnCode;
        this.MsiPath = msiPath;
    }

#region Public Properties
    /// <summary>
    /// The return code associated with the installation error.
    /// </summary>
    public uint ReturnCode { get; }
    /// <summary>
    /// The installers path to the .msix to be installed.
    /// </summary>
    public string MsiPath { get; }
#endregion
}
