namespace Vellalia.eSankey.Installer.Bootstrap.PassiveInstallation
{
    /// <summary>
    /// States of the passive install; Installed, Canceled and Aborted all end by shutting down the engine.
    /// </summary>
    internal enum PassiveInstallState
    {
        Detecting,
        NotInstalled,
        Installing,
        Installed,
        Canceled,
        Aborted
    }
}
