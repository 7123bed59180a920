using System.Security.Principal;

namespace Vellalia.eSankey.Installer.Bootstrap.Helper
{
    /// <summary>
    /// Tells the pages whether setup already runs elevated; if it does not, Windows asks before the
    /// install or uninstall starts, and the button shows the UAC shield.
    /// </summary>
    public class Uac
    {
        public Uac()
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                IsElevated = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        public bool IsElevated { get; }
    }
}
