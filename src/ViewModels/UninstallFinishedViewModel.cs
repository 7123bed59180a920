/*
 * Backs the final uninstall page, whose only action ends the installer through the shared page
 * commands.
 */
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Services;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class UninstallFinishedViewModel : ViewModelBase
    {
        public UninstallFinishedViewModel(IPageCommands commands) : base(commands)
        {
            FinishCommand = new DelegateCommand(Finish);
        }

        public DelegateCommand FinishCommand { get; }

        private void Finish()
        {
            Commands.Exit();
        }
    }
}
