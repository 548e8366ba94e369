/*
 * Readies the file system before an installation: it removes any earlier unpack directory with its
 * contents and makes sure the download directory exists. A progress notice with the fixed step
 * name is published first.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Services.InstallationSteps.FileManagement
{
	internal class PrepareInstallationDirectoriesStep : IInstallationStep<PrepareInstallationDirectoriesStepParameters>
	{
		private readonly IIpcClientPublisher<ProgressNotification> _progressNotifier;
		private readonly ILogger<PrepareInstallationDirectoriesStep> _logger;

		public PrepareInstallationDirectoriesStep(IIpcClientPublisher<ProgressNotification> _progressNotifier, ILogger<PrepareInstallationDirectoriesStep> _logger)
		{
			this._progressNotifier = _progressNotifier;
			this._logger = _logger;
		}

		public string Name => "Preparing installation directories";

		public async Task PerformAsync(PrepareInstallationDirectoriesStepParameters parameters, string id, CancellationToken ct = default)
		{
			_logger.LogTrace("Cleaning installation directories");
			await this._progressNotifier.PublishAsync(new ProgressNotification(this.Name), ct);
			// Removing the unpack directory means later unpacking starts with no files left from
			// an earlier run; this step does not recreate the directory.
			if (Directory.Exists(parameters.ProductUnpackDirectory))
			{
				Directory.Delete(parameters.ProductUnpackDirectory, recursive: true);
			}

			// Directory.CreateDirectory also creates any missing parent directories; an existing
			// download directory and its files are left as they are.
			if (!Directory.Exists(parameters.ProductDownloadDirectory))
			{
				Directory.CreateDirectory(parameters.ProductDownloadDirectory);
			}
		}

		public Task Rollback() => throw new NotImplementedException();
		public Task Cancel() => throw new NotImplementedException();
	}
}
