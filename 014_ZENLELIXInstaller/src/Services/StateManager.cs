/*
 * Holds the single in-memory record of which operation is running and for which product. The start
 * handlers write it when they begin and reset it when they finish; ShutDownManager and the status
 * subscriber only read it.
 */
using ZENLELIX.Installer.Enums;

namespace ZENLELIX.Installer.Services;

internal class StateManager : IStateManager
{
    /// <summary>
    /// Defaults to Idle, the first enum value, so a fresh instance means nothing is running.
    /// </summary>
    public ProcessType ProcessType { get; private set; }

    public string ProductId { get; private set; } = string.Empty;

    public string ProductName { get; private set; } = string.Empty;

    public string MajorVersion { get; private set; } = string.Empty;

    public void SetState(ProcessType processType, string productId, string productName, string majorVersion)
    {
        ProcessType = processType;
        ProductId = productId;
        ProductName = productName;
        MajorVersion = majorVersion;
    }

    public void ResetState()
    {
        ProcessType = ProcessType.Idle;
        ProductId = String.Empty;
        ProductName = String.Empty;
        MajorVersion = String.Empty;
    }
}
