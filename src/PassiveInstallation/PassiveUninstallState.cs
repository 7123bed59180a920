namespace Vellalia.eSankey.Installer.Bootstrap.PassiveInstallation
{
    /// <summary>
    /// States of the passive uninstall; Uninstalled, Canceled and Aborted all end by shutting down the engine.
    /// </summary>
    internal enum PassiveUninstallState
    {
        Detecting,
        Detected,
        Uninstalling,
        Uninstalled,
        Canceled,
        Aborted
    }
}
