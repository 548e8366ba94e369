/*
 * Installs the dependencies found as subdirectories of an unpacked product, one at a time,
 * reporting each as "n/total" over IPC. Each subdirectory's name is the dependency code used to
 * fetch its details from IInstallationDependenciesService. Dependencies marked as not to be
 * installed are skipped. The others are run from the first .EXE file in their directory, and one
 * is downloaded there first when none exists. A final notification at 100 is always sent, even
 * when there are no subdirectories.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.Utilities.CommandExecuting;
using ZENLELIX.Core.Utilities.Progress;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services.Dependencies;
using ZENLELIX.Installer.Services.Dependencies.Entities;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;
using Microsoft.Extensions.Logging;

namespace ZENLELIX.Installer.Services.InstallationSteps.InstallDependencies
{
	internal class InstallDependenciesStep : IInstallationStep<InstallDependenciesStepParameters>
	{
		private static CompositeFormat COMMAND = CompositeFormat.Parse("/c start /WAIT \"\" \"{0}\" {1}");
		private readonly IIpcClientPublisher<ProgressNotification> _progressNotifier;
		private readonly ICommandExecutor _commandExecutor;
		private readonly IInstallationDependenciesService _installationDependenciesService;
		private readonly ILogger<InstallDependenciesStep> _logger;
		private const string STEP_NAME = "Installing dependencies";

		public InstallDependenciesStep(IIpcClientPublisher<ProgressNotification> _progressNotifier,
			ICommandExecutor commandExecutor, IInstallationDependenciesService _installationDependenciesService,
			ILogger<InstallDependenciesStep> _logger)
		{
			this._progressNotifier = _progressNotifier;
			_commandExecutor = commandExecutor;
			this._installationDependenciesService = _installationDependenciesService;
			this._logger = _logger;
		}
		public string Name => STEP_NAME;

		public async Task PerformAsync(InstallDependenciesStepParameters parameters, string id, CancellationToken ct = default)
		{
			// Throws DirectoryNotFoundException when UnpackedLocation does not exist. Only
			// subdirectories are processed; files lying directly inside UnpackedLocation are not
			// looked at.
			var dependencyDirectories = Directory.GetDirectories(parameters.UnpackedLocation);
			foreach (var dependencyDirectory in dependencyDirectories.Select((value, i) => new { i, value }))
			{
				// One-based counter: the second of three directories gives "2/3".
				var dependencyPhase = $"{dependencyDirectory.i + 1}/{dependencyDirectories.Length}";

				await this._progressNotifier.PublishAsync(new ProgressNotification(this.Name, dependencyPhase), ct);

				var dependencyCode = new DirectoryInfo(dependencyDirectory.value).Name;
				var dependencyInfo = await this._installationDependenciesService.GetDependencyInfoAsync(dependencyCode, ct);

				await this._progressNotifier.PublishAsync(new ProgressNotification(this.Name, dependencyPhase + " - " + dependencyInfo.Name), ct);

				if (!dependencyInfo.ShouldInstall)
				{
					_logger.LogInformation("Dependency $" + dependencyInfo.Name + " installation skipped.");
					continue;
				}

				_logger.LogInformation("Installing dependency $" + dependencyInfo.Name + ".");

				// The search is recursive and takes the first match, so a directory holding
				// several executables runs only one of them.
				var targetFilePath = Directory.GetFiles(dependencyDirectory.value, "*.EXE", SearchOption.AllDirectories).FirstOrDefault();

				if (targetFilePath == null)
				{
					IProgress<int> progress = new ChangeOnlyProgress<int>(progress =>
					{
						this._progressNotifier.PublishAsync(new ProgressNotification(this.Name, progress, dependencyPhase + " - Downloading " + dependencyInfo.Name));
					});

					// The downloaded file's path takes the place of the missing one, and download
					// progress is shown as, for example, "2/3 - Downloading name".
					targetFilePath = await this._installationDependenciesService.DownloadDependencyAsync(dependencyInfo, dependencyDirectory.value, progress, ct);
				}
				await this._progressNotifier.PublishAsync(new ProgressNotification(this.Name, dependencyPhase + " - " + dependencyInfo.Name), ct);
				// Invariant culture keeps the formatted command independent of the machine's
				// locale.
				await _commandExecutor.ExecuteAsync(String.Format(CultureInfo.InvariantCulture, COMMAND, targetFilePath, dependencyInfo.InstallationArgs), ct);
			}

			await _progressNotifier.PublishAsync(new ProgressNotification(Name, 100), ct);
		}

		public Task Rollback() => throw new NotImplementedException();
		public Task Cancel() => throw new NotImplementedException();
	}
}
