namespace Vellalia.eSankey.Installer.Bootstrap.SilentInstallation
{
    /// <summary>
    /// Triggers of the silent uninstall.
    /// </summary>
    internal enum SilentUninstallTrigger
    {
        ReportDetected,
        ReportError,
        Uninstall,
        ReportUninstalled
    }
}
