/*
 * Exposes the current operation and its product for readers, with SetState and ResetState for the
 * handlers that own it.
 */
using ZENLELIX.Installer.Enums;

namespace ZENLELIX.Installer.Services;

internal interface IStateManager
{
    ProcessType ProcessType { get; }

    string ProductId { get; }

    string ProductName { get; }

    string MajorVersion { get; }

    void SetState(ProcessType processType, string productId, string productName, string majorVersion);

    void ResetState();
}
