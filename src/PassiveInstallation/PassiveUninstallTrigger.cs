namespace Vellalia.eSankey.Installer.Bootstrap.PassiveInstallation
{
    /// <summary>
    /// Triggers of the passive uninstall.
    /// </summary>
    internal enum PassiveUninstallTrigger
    {
        ReportDetected,
        ReportError,
        Uninstall,
        ReportUninstalled,
        Exit
    }
}
