namespace Vellalia.eSankey.Installer.Bootstrap.SilentInstallation
{
    /// <summary>
    /// Triggers of the silent install.
    /// </summary>
    internal enum SilentInstallTrigger
    {
        OnNoInstallationDetected,
        ReportBlocked,
        ReportError,
        Install,
        OnInstalled
    }
}
