namespace Vellalia.eSankey.Installer.Bootstrap.FullInstallation
{
    /// <summary>
    /// Triggers of the interactive wizard, fired by engine events and by the page commands.
    /// </summary>
    internal enum FullInstallTrigger
    {
        ReportNoInstallationDetected,
        ReportInstallationDetected,
        ReportBlocked,
        ReportError,
        NextPage,
        Back,
        Exit,
        ReportInstalled,
        ReportUninstalled
    }
}
