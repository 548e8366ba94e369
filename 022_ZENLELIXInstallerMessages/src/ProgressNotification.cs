namespace ZENLELIX.Installer.Messages
{
    /// <summary>
    /// Reports the step the installer is on; InstallationProgress is meaningful only when
    /// HasInstallationProgress is true.
    /// </summary>
    public class ProgressNotification
    {
        public string InstallationStep { get; set; } = string.Empty;
        public string? InstallationPhase { get; set; }
        public bool HasInstallationProgress { get; set; }
        public int InstallationProgress { get; set; }

        /// <summary>
        /// For steps with no measurable progress.
        /// </summary>
        public ProgressNotification(string installationStep, string? installationPhase = null)
        {
            InstallationStep = installationStep;
            InstallationPhase = installationPhase;
        }

        public ProgressNotification(string installationStep, int installationProgress, string? installationPhase = null)
        {
            InstallationStep = installationStep;
            InstallationPhase = installationPhase;
            HasInstallationProgress = true;
            InstallationProgress = installationProgress;
        }

        public ProgressNotification() { }
    }
}
