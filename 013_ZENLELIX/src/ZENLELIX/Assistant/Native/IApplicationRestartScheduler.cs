/*
 * Lets callers request an application restart through an interface.
 */
namespace ZENLELIX.Assistant.Native;

public interface IApplicationRestartScheduler
{
    void ScheduleRestart();
}
