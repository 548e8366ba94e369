/*
 * Registers the running process with Windows for restart, passing an empty command line and NONE
 * flags.
 */
using Windows.Win32;
using Windows.Win32.System.Recovery;

namespace ZENLELIX.Assistant.Native;

public class ApplicationRestartScheduler : IApplicationRestartScheduler
{
    public void ScheduleRestart()
    {
        PInvoke.RegisterApplicationRestart("", REGISTER_APPLICATION_RESTART_FLAGS.NONE);
    }
}
