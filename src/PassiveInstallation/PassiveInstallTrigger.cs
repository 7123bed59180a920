namespace Vellalia.eSankey.Installer.Bootstrap.PassiveInstallation
{
    /// <summary>
    /// Triggers of the passive install.
    /// </summary>
    internal enum PassiveInstallTrigger
    {
        OnNoInstallationDetected,
        OnDowngradeDetected,
        ReportBlocked,
        ReportError,
        Install,
        OnInstalled,
        Exit
    }
}
