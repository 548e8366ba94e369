/*
 * Immutable progress report for an installation process, built through three constructors: the
 * full one sets every field from its arguments, the one taking an int sets HasInstallationProgress
 * to true, and the one without an int sets it to false, leaving InstallationProgress at 0. In the
 * two shorter forms the phase defaults to null.
 */
namespace ZENLELIX.Assistant.Messaging.Messages;

public class Progress
{
	public string InstallationProcessId { get; }
	public string InstallationStep { get; }
	public string InstallationPhase { get; }
	public bool HasInstallationProgress { get; }
	public int InstallationProgress { get; }

	public Progress(string installationId, string installationStep, string installationPhase, bool hasInstallationProgress, int installationProgress)
	{
		InstallationProcessId = installationId;
		InstallationStep = installationStep;
		InstallationPhase = installationPhase;
		HasInstallationProgress = hasInstallationProgress;
		InstallationProgress = installationProgress;
	}

	public Progress(string installationId, string installationStep, int installationProgress, string? installationPhase = null)
	{
		InstallationProcessId = installationId;
		InstallationPhase = installationPhase;
		InstallationStep = installationStep;
		HasInstallationProgress = true;
		InstallationProgress = installationProgress;
	}
	/// <summary>
	/// The first argument, named as a step id here, is still stored as InstallationProcessId.
	/// </summary>
	public Progress(string installationStepId, string installationStep, string? installationPhase = null)
	{
		InstallationProcessId = installationStepId;
		InstallationPhase = installationPhase;
		InstallationStep = installationStep;
		HasInstallationProgress = false;
	}
}
