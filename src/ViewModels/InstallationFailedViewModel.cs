/*
 * Holds the text for the installation-failed page and ends the installer when the user finishes.
 * The text starts as a resource default until SetErrorMessage replaces it.
 */
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.Properties;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class InstallationFailedViewModel : ViewModelBase
    {
        public InstallationFailedViewModel(IPageCommands commands) : base (commands)
        {
            FinishCommand = new DelegateCommand(Finish);
        }

        /// <summary>
        /// Setting this raises no PropertyChanged event, unlike the notifying properties of the
        /// other page view models.
        /// </summary>
        public string ErrorMessage { get; set; } = Resources.ErrorMessageNoError;

        public DelegateCommand FinishCommand { get; }

        public void SetErrorMessage(string message)
        {
            ErrorMessage = message;
        }

        private void Finish()
        {
            Commands.Exit();
        }
    }
}
