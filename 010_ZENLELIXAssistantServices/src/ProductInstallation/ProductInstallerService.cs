/*
 * Turns install, uninstall and update requests for a product into notifications and publishes each
 * one with the caller's installation process id. Each method builds its notification from its
 * arguments and returns the publisher's Result as it is. No installation work happens here.
 */
using ZENLELIX.Assistant.Installer.Communication.Interfaces;
using ZENLELIX.Assistant.Messages;
using FluentResults;

namespace ZENLELIX.Assistant.Services.ProductInstallation;

internal class ProductInstallerService : IProductInstallerService
{
    /// <summary>
    /// There is one publisher per notification type, so each kind of request goes to its own
    /// publisher instance.
    /// </summary>
    private IZenlelixInstallerPublisher<StartInstallationNotification> _zenlelixInstallPublisher;
    private IZenlelixInstallerPublisher<StartUninstallationNotification> _zenlelixUninstallPublisher;
    private IZenlelixInstallerPublisher<StartUpdateNotification> _zenlelixUpdatePublisher;

    public ProductInstallerService(IZenlelixInstallerPublisher<StartInstallationNotification> _zenlelixInstallPublisher, IZenlelixInstallerPublisher<StartUninstallationNotification> _zenlelixUninstallPublisher, IZenlelixInstallerPublisher<StartUpdateNotification> _zenlelixUpdatePublisher)
    {
		this._zenlelixInstallPublisher = _zenlelixInstallPublisher;
        this._zenlelixUninstallPublisher = _zenlelixUninstallPublisher;
        this._zenlelixUpdatePublisher = _zenlelixUpdatePublisher;
    }

    public async Task<Result> InstallAsync(
        string installationProcessId,
        string productId,
        string productName,
        string majorVersion,
        string downloadUri,
        long knownContentLength,
        CancellationToken ct = default)
    {
        // The notification takes the download URI first, ahead of the ids, which differs from the
        // method's parameter order.
        var productEvent = new StartInstallationNotification(
            downloadUri,
            productId,
            productName,
            majorVersion,
            knownContentLength);

        // installationProcessId is passed beside the notification rather than inside it.
        return await _zenlelixInstallPublisher.PublishAsync(productEvent, installationProcessId);
    }

    public async Task<Result> UninstallAsync(
        string installationProcessId,
        string productId,
        string productName,
        string majorVersion,
        string downloadUri,
        long knownContentLength,
        CancellationToken ct = default)
    {
        // Uninstall carries the same fields as install, including the download URI and content
        // length.
        var productEvent = new StartUninstallationNotification(
            downloadUri,
            productId,
            productName,
            majorVersion,
            knownContentLength);

        return await _zenlelixUninstallPublisher.PublishAsync(productEvent, installationProcessId);
    }

    public async Task<Result> UpdateAsync(
        string installationProcessId,
        string productId,
        string productName,
        string majorVersion,
        string downloadUri,
        long knownContentLength,
        string? commonLicenseType = null,
        string? commonLicenseTypeFilePath = null,
        string? commonLevel = null,
        string? commonLevelFilePath = null,
        CancellationToken ct = default)
    {
        // The constructor order is licence type, level, licence file path, then level file path,
        // which differs from the parameter order here. Swapping two of these strings would still
        // compile. Optional values that are omitted go into the notification as null.
        var productEvent = new StartUpdateNotification(
            downloadUri,
            productId,
            productName,
            majorVersion,
            knownContentLength,
            commonLicenseType,
            commonLevel,
            commonLicenseTypeFilePath,
            commonLevelFilePath);

        return await _zenlelixUpdatePublisher.PublishAsync(productEvent, installationProcessId);
    }
}
