/*
 * Names the operation the installer is running, with Idle meaning none.
 */
namespace ZENLELIX.Installer.Enums;

internal enum ProcessType
{
    Idle,
    Uninstalling,
    Installing
}
