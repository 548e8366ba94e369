/*
 * Installs the package found in an unpacked directory through IMsiInstaller, sending progress
 * notifications at 0 before the call and 100 after it. Name is built from the .msi file's name
 * once that file is found.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Native;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;

namespace ZENLELIX.Installer.Services.InstallationSteps.InstallMsi
{
    internal class InstallMsiStep : IInstallationStep<InstallMsiStepParameters>
    {
        private const string STEP_NAME = "Installing {0}";

        private readonly IMsiInstaller _msiInstaller;
        private readonly IIpcClientPublisher<ProgressNotification> _progressNotifier;

        public InstallMsiStep(IMsiInstaller _msiInstaller, IIpcClientPublisher<ProgressNotification> _progressNotifier)
        {
            this._msiInstaller = _msiInstaller;
            this._progressNotifier = _progressNotifier;
            Name = string.Empty;
        }

        public string Name { get; private set; }

        public Task Cancel() => throw new NotImplementedException();
        public Task Rollback() => throw new NotImplementedException();

        public async Task PerformAsync(InstallMsiStepParameters parameters, string id, CancellationToken ct = default)
        {
            // Only the top level is searched and the first .msi found is used. If there is none,
            // First throws InvalidOperationException before any notice is sent.
            var msiPath = Directory.GetFiles(parameters.UnpackedLocation, "*.msi", SearchOption.TopDirectoryOnly).First();
            Name = string.Format(STEP_NAME, Path.GetFileName(msiPath));
            await _progressNotifier.PublishAsync(new ProgressNotification(Name, 0), ct);

            // The install call is synchronous, so the 100 notice is sent only after it returns.
            // Arguments are passed on unchanged.
            _msiInstaller.Install(msiPath, parameters.Arguments);

            await _progressNotifier.PublishAsync(new ProgressNotification(Name, 100), ct);
        }
    }
}
