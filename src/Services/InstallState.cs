namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    /// <summary>
    /// Progress of the plan and apply steps. The drivers save the state before Apply and compare
    /// it afterwards, so Initializing, the state before anything was applied, differs from the
    /// other three.
    /// </summary>
    public enum InstallState
    {
        Initializing,
        Applying,
        Applied,
        Failed
    }
}
