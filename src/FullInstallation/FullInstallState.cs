namespace Vellalia.eSankey.Installer.Bootstrap.FullInstallation
{
    /// <summary>
    /// States of the interactive wizard; Canceled and Finished end by shutting down the engine.
    /// </summary>
    internal enum FullInstallState
    {
        Detecting,
        NotInstalled,
        InstallingLicenseKey,
        SelectingTargetLocation,
        Installing,
        Installed,
        InstallationDetected,
        Uninstalling,
        Uninstalled,
        Failed,
        Canceled,
        Finished
    }
}
