/*
 * Unpacks an installer executable into a directory by running it with unpack switches through the
 * command executor. It publishes a progress notice naming the executable before the command runs,
 * and Name stays empty until PerformAsync sets it.
 */
using ZENLELIX.Core.InterProcessCommunication.Interfaces;
using ZENLELIX.Core.Utilities.CommandExecuting;
using ZENLELIX.Installer.Messages;
using ZENLELIX.Installer.Services.InstallationSteps.Interfaces;

namespace ZENLELIX.Installer.Services.InstallationSteps.ExtractExe
{
    internal class ExtractExeStep : IInstallationStep<ExtractExeStepParameters>
    {
        /// <summary>
        /// Example: ExePath C:\dl\setup.exe and OutputDirectory C:\out give /c start /WAIT ""
        /// "C:\dl\setup.exe" /s /a"C:\out" /b"C:\out" /v"/qn TARGETDIR=\"C:\out\"". The "" argument
        /// is start's window title, so the quoted path is not taken as the title, and /WAIT waits
        /// for the program to exit.
        /// </summary>
        private const string COMMAND = "/c start /WAIT \"\" \"{0}\" /s /a\"{1}\" /b\"{1}\" /v\"/qn TARGETDIR=\\\"{1}\\\"\"";
        private const string STEP_NAME = "Unpacking installer {0}";

        private readonly IIpcClientPublisher<ProgressNotification> _progressNotifier;
        private readonly ICommandExecutor _commandExecutor;

        public ExtractExeStep(IIpcClientPublisher<ProgressNotification> _progressNotifier, ICommandExecutor _commandExecutor)
        {
            this._progressNotifier = _progressNotifier;
            this._commandExecutor = _commandExecutor;
            Name = string.Empty;
        }

        public string Name { get; private set; }

        public async Task PerformAsync(ExtractExeStepParameters parameters, string id, CancellationToken ct = default)
        {
			this.Name = string.Format(STEP_NAME, parameters.ExeFileName);
			await _progressNotifier.PublishAsync(new ProgressNotification(this.Name), ct);
            await _commandExecutor.ExecuteAsync(string.Format(COMMAND, parameters.ExePath, parameters.OutputDirectory), ct);
        }

        public Task Cancel() => throw new NotImplementedException();
		public Task Rollback() => throw new NotImplementedException();
	}
}
