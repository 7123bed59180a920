/*
 * States of the silent uninstall state machine, from detection through uninstall to its end
 * states.
 */
namespace Vellalia.eSankey.Installer.Bootstrap.SilentInstallation
{
    internal enum SilentUninstallState
    {
        Detecting,
        Detected,
        Uninstalling,
        Uninstalled,
        Canceled,
        Aborted
    }
}
