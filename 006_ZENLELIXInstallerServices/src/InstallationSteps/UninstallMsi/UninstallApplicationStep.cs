/*
 * Uninstalls an installed product by looking up its MSI product code under the key "name
 * majorVersion" and running msiexec /x on it through the command executor, after publishing a
 * progress message. If the provider cannot find the product, the step throws
 * InstalledApplicationNotFoundException, which ends the caller's uninstall sequence.
 */
using ZENLELIX.Core.Utilities.CommandExecuting;
using ZENLELIX.Installer.Native;
using ZENLELIX.Installer.Services.Exceptions;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Messages;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.Text;
using System.Globalization;

namespace ZENLELIX.Installer.Services.InstallationSteps.UninstallMsi;

/// <summary>
/// Represents a step for uninstalling an application using the Msi Product Guid.
/// </summary>
internal class UninstallApplicationStep : IInstallationStep<UninstallApplicationStepParameters>
{
    private static readonly CompositeFormat STEP_NAME = CompositeFormat.Parse("Uninstalling {0}");
    /// <summary>
    /// start /WAIT makes the shell return only after msiexec exits, and the empty quoted argument
    /// fills start's window-title slot. /quiet and /norestart run the removal without UI or a
    /// reboot.
    /// </summary>
    private static CompositeFormat UNINSTALL_COMMAND = CompositeFormat.Parse("/c start /WAIT \"\" msiexec /x {0} /quiet /norestart ");

    private IMsiProductGuidProvider _msiProductGuidProvider;
    private IIpcClientPublisher<ProgressNotification> _progressNotifier;
    private ICommandExecutor _commandExecutor;

    /// <summary>
    /// Initializes a new instance of the <see cref="UninstallApplicationStep"/> class.
    /// </summary>
    /// <param name="_msiProductGuidProvider">The MSI product GUID provider.</param>
    /// <param name="_progressNotifier">The progress notifier for IPC communication.</param>
    /// <param name="_commandExecutor">The command executor for executing uninstall commands.</param>
    public UninstallApplicationStep(
        IMsiProductGuidProvider _msiProductGuidProvider,
        IIpcClientPublisher<ProgressNotification> _progressNotifier,
        ICommandExecutor _commandExecutor)
    {
        this._msiProductGuidProvider = _msiProductGuidProvider;
        this._progressNotifier = _progressNotifier;
        this._commandExecutor = _commandExecutor;
    }

    /// <inheritdoc/>
    public string Name { get; private set; }

    /// <inheritdoc/>
    public async Task PerformAsync(UninstallApplicationStepParameters parameters, string id, CancellationToken ct = default)
    {
        // For ProductName Product and MajorVersion 5 this is "Product 5", used both as the lookup
        // key and in the step name "Uninstalling Product 5".
        var productId = $"{parameters.ProductName} {parameters.MajorVersion}";
        // Name is rewritten on every call, so it reflects the most recent product handled by this
        // instance.
        Name = string.Format(CultureInfo.InvariantCulture, STEP_NAME, productId);

        await _progressNotifier.PublishAsync(new ProgressNotification(Name), ct);

        if (_msiProductGuidProvider.TryGetProductGuid(productId, out string productGuid))
        {
            if (Guid.TryParse(productGuid, out var productCode))
            {
                // Format B writes the code in braces, the form msiexec takes for a product code.
                await _commandExecutor.ExecuteAsync(string.Format(CultureInfo.InvariantCulture, UNINSTALL_COMMAND, productCode.ToString("B")), ct);
            }
        }
        else
        {
            throw new InstalledApplicationNotFoundException(productId);
        }
    }

    /// <inheritdoc/>
    public Task Cancel()
    {
        throw new NotImplementedException();
    }

    /// <inheritdoc/>
    public Task Rollback()
    {
        throw new NotImplementedException();
    }
}
