namespace Vellalia.eSankey.Installer.Bootstrap.SilentInstallation
{
    /// <summary>
    /// States of the silent install; Installed, Canceled and Aborted all end by shutting down the engine.
    /// </summary>
    internal enum SilentInstallState
    {
        Detecting,
        NotInstalled,
        Installing,
        Installed,
        Canceled,
        Aborted
    }
}
