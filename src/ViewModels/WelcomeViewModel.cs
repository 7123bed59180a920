/*
 * Backs the first install page, whose two commands either leave the installer or advance through
 * the shared page commands; it holds no state of its own.
 */
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Services;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class WelcomeViewModel : ViewModelBase
    {
        public WelcomeViewModel(IPageCommands commands) : base(commands)
        {
            CancelCommand = new DelegateCommand(Cancel);
            NextCommand = new DelegateCommand(NextPage);
        }

        public DelegateCommand CancelCommand { get; }
        public DelegateCommand NextCommand { get; }

        private void Cancel()
        {
            Commands.Exit();
        }

        private void NextPage()
        {
            Commands.NextPage();
        }
    }
}
