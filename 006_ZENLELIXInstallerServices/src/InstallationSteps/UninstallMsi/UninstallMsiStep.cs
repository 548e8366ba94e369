/*
 * Removes a product by finding the .msi file at the top of an unpacked directory and calling
 * IMsiInstaller.Uninstall on it. Progress is published at 0 before the call and at 100 after it.
 */
using System.Globalization;
using System.Text;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Native;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;

namespace ZENLELIX.Installer.Services.InstallationSteps.UninstallMsi
{
    public class UninstallMsiStep : IInstallationStep<UninstallMsiStepParameters>
    {
        /// <summary>
        /// Parsed once and formatted with invariant culture, so the step name, for example
        /// "Uninstalling product.msi", does not depend on the locale.
        /// </summary>
        private static readonly CompositeFormat STEP_NAME = CompositeFormat.Parse("Uninstalling {0}");

        private readonly IMsiInstaller _msiInstaller;
        private readonly IIpcClientPublisher<ProgressNotification> _progressNotifier;

        public UninstallMsiStep(IMsiInstaller _msiInstaller, IIpcClientPublisher<ProgressNotification> _progressNotifier)
        {
            this._msiInstaller = _msiInstaller;
            this._progressNotifier = _progressNotifier;
            Name = string.Empty;
        }

        public string Name { get; private set; }

        public async Task PerformAsync(UninstallMsiStepParameters parameters, string id, CancellationToken ct = default)
        {
            // With no .msi at the top level, First throws InvalidOperationException, no notice is
            // sent, and Name keeps its initial value.
            var msiPath = Directory.GetFiles(parameters.UnpackedLocation, "*.msi", SearchOption.TopDirectoryOnly).First();
            Name = string.Format(CultureInfo.InvariantCulture, STEP_NAME, Path.GetFileName(msiPath));
            await _progressNotifier.PublishAsync(new ProgressNotification(Name, 0), ct);

            _msiInstaller.Uninstall(msiPath);

            await _progressNotifier.PublishAsync(new ProgressNotification(Name, 100), ct);
        }

        public Task Rollback() => throw new NotImplementedException();
        public Task Cancel() => throw new NotImplementedException();
    }
}
