namespace Vellalia.eSankey.Installer.Bootstrap.Helper
{
    /// <summary>
    /// A parameterless method handed to Dispatcher.Invoke.
    /// </summary>
    public delegate void MethodDelegate();
}
