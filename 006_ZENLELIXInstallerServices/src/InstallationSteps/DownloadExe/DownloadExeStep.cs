/*
 * Downloads one file over a caller-supplied HttpClient to a target path, publishing progress over
 * IPC while it runs, and returns the location the downloader reports. PerformAsync first sets Name
 * from the downloaded file's name, so Name stays empty until the step has run. It then sends a
 * preparing notice before any bytes arrive.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.Utilities.FileDownloading;
using ZENLELIX.Core.Utilities.Progress;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;

namespace ZENLELIX.Installer.Services.InstallationSteps.DownloadExe
{
    internal class DownloadExeStep : IInstallationStep<DownloadExeStepParameters, DownloadExeStepOutput>
    {
        private const string STEP_NAME = "Downloading file {0}";
        private const string PREPARING_STEP_NAME = "Initializing connection to download file {0}";

        private readonly IFileDownloader _fileDownloader;
        private readonly IIpcClientPublisher<ProgressNotification> _progressNotifier;

        public DownloadExeStep(IFileDownloader _fileDownloader, IIpcClientPublisher<ProgressNotification> _progressNotifier)
        {
            this._fileDownloader = _fileDownloader;
            this._progressNotifier = _progressNotifier;
            Name = string.Empty;
        }

        public string Name { get; private set; }

        public async Task<DownloadExeStepOutput> PerformAsync(DownloadExeStepParameters parameters, string id, CancellationToken ct = default)
        {
			this.Name = string.Format(STEP_NAME, parameters.DownloadFileName);
			await this._progressNotifier.PublishAsync(new ProgressNotification(string.Format(PREPARING_STEP_NAME, parameters.DownloadFileName)), ct);

            // Download progress values go through ChangeOnlyProgress to a callback that publishes
            // Name with the value. That publish task is not awaited and receives no cancellation
            // token.
            IProgress<int> progress = new ChangeOnlyProgress<int>(progress =>
            {
                _progressNotifier.PublishAsync(new ProgressNotification(Name, progress));
            });

            // The output carries the path returned by the downloader, not parameters.TargetFile.
            var installerLocation = await _fileDownloader.DownloadFileAsync(
                parameters.HttpClient,
                parameters.DownloadUri,
                parameters.TargetFile,
                progress,
                parameters.ContentLength,
                true,
                ct);

            return new DownloadExeStepOutput(installerLocation);
        }

		public Task Rollback() => throw new NotImplementedException();
		public Task Cancel() => throw new NotImplementedException();
	}
}
