/*
 * Lets handlers end the process and mark the exit as intended.
 */
namespace ZENLELIX.Installer.Services;

internal interface IShutDownManager
{
    void ShutdownPlanned();
}
