/*
 * Deletes what an installation left behind: the unpack directory with all its contents and the
 * downloaded installer file. The step's name is fixed, and it is published over IPC before any
 * file work starts.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Services.InstallationSteps.FileManagement
{
    internal class CleanInstallationFilesStep : IInstallationStep<CleanInstallationFilesStepParameters>
    {
        private readonly IIpcClientPublisher<ProgressNotification> _progressNotifier;
        private readonly ILogger<CleanInstallationFilesStep> _logger;

        public CleanInstallationFilesStep(IIpcClientPublisher<ProgressNotification> _progressNotifier, ILogger<CleanInstallationFilesStep> _logger)
        {
            this._progressNotifier = _progressNotifier;
            this._logger = _logger;
        }

        public string Name => "Cleaning installation directories";

        public async Task PerformAsync(CleanInstallationFilesStepParameters parameters, string id, CancellationToken ct = default)
        {
            _logger.LogTrace("Cleaning installation directories");
            // The notice goes out before any deletion, so a listener sees this step even if a
            // delete then fails.
            await this._progressNotifier.PublishAsync(new ProgressNotification(this.Name), ct);
            // Each delete is guarded by an existence check, so paths that are already gone are
            // skipped and running the step twice does not throw.
            if (Directory.Exists(parameters.ProductUnpackDirectory))
            {
                Directory.Delete(parameters.ProductUnpackDirectory, recursive: true);
            }

            if (File.Exists(parameters.ProductInstallerFilePath))
            {
                File.Delete(parameters.ProductInstallerFilePath);
            }
        }

        public Task Cancel() => throw new NotImplementedException();
        public Task Rollback() => throw new NotImplementedException();
    }
}
