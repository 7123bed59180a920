namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    /// <summary>
    /// Navigation shared by the pages of one run: each call fires the matching trigger of the
    /// driver's state machine.
    /// </summary>
    public interface IPageCommands
    {
        void NextPage();

        void Exit();

        void Back();

        bool CanExit();
    }
}
