/*
 * Drives the license-key page of the installer. The key text lives directly in the bootstrapper
 * engine's variables. An authenticate command sends the first key found in that text to the
 * license service and shows the outcome as a message. Next moves on when the key box is empty or a
 * license already exists. Otherwise it asks whether to activate first and stays on the page
 * whatever the answer. Back and cancel go straight to the shared page commands.
 */
using System;
using System.Windows;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.Properties;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class InstallLicenseKeyViewModel : ViewModelBase
    {
        private readonly IBootstrapperEngine m_Engine;
        private readonly ILicenseService m_LicenseService;
        /// <summary>
        /// Backing text for the result area; only AuthenticateLicense writes it.
        /// </summary>
        private string m_AuthenticateMessage;

        public InstallLicenseKeyViewModel(
            ILicenseService licenseService,
            IBootstrapperEngine engine,
            IPageCommands commands) : base(commands)
        {
            m_Engine = engine;
            if (engine == null) throw new ArgumentException(nameof(engine));
            m_LicenseService = licenseService ?? throw new ArgumentNullException(nameof(licenseService));

            BackCommand = new DelegateCommand(PreviousPage);
            NextCommand = new DelegateCommand(NextPage);
            CancelCommand = new DelegateCommand(Cancel);
            // The second delegate enables the authenticate command only while the key text is
            // non-empty.
            AuthenticateCommand = new DelegateCommand(AuthenticateLicense, CanAuthenticateLicense);
        }

        /// <summary>
        /// There is no local copy: reads and writes go through the engine variables, so the key
        /// typed here is the value the engine holds for later steps. The setter raises
        /// PropertyChanged even when the value is unchanged.
        /// </summary>
        public string LicenseKey
        {
            get => m_Engine.Variables.LicenseKey;
            set
            {
                m_Engine.Variables.LicenseKey = value;
                OnPropertyChanged(nameof(LicenseKey));
            }
        }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand NextCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand AuthenticateCommand { get; }

        /// <summary>
        /// Queried afresh on every read, so a license authenticated on this page counts at once.
        /// </summary>
        private bool UserHasInstalledLicense => m_LicenseService.Exists();

        public string AuthenticateMessage
        {
            get => m_AuthenticateMessage;
            set
            {
                m_AuthenticateMessage = value;
                OnPropertyChanged(nameof(AuthenticateMessage));
            }
        }

        private void PreviousPage()
        {
            Commands.Back();
        }

        private void NextPage()
        {
            // Example: a key is typed and no license exists yet, so the question box appears. Yes
            // runs authentication and No does nothing. Both return without leaving the page, so a
            // later press moves on only once the license service reports a license.
            if (CanAuthenticateLicense() && !UserHasInstalledLicense)
            {
                var result = MessageBox.Show(Resources.ViewInstallKeyAskForActivatingLicense, Resources.ViewInstallLicenseKeyCaption, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    AuthenticateLicense();
                }
                return;
            }

            Commands.NextPage();
        }

        private void Cancel()
        {
            Commands.Exit();
        }

        private void AuthenticateLicense()
        {
            // Repeats the command's CanExecute check because NextPage also calls this method
            // directly.
            if (CanAuthenticateLicense())
            {
                // Only the first extracted key is sent, and any further keys in the text are
                // ignored. When none is found, the failure text is shown with the no-key reason
                // and the service is not called.
                var keys = StringProcessor.ExtractKeys(LicenseKey);
                if (keys.Count == 0)
                {
                    AuthenticateMessage = string.Format(
                        Resources.AuthenticateLicenseResultFailed,
                        Environment.NewLine,
                        Resources.MessageNoKey);
                    return;
                }

                var result = m_LicenseService.Authenticate(keys[0]);
                string reason;
                // Each format string gets a line break as argument 0 and the detail as argument 1.
                // Trim removes leading and trailing whitespace, for example when the detail is
                // empty.
                switch (result.Status)
                {
                    case AuthenticateLicenseResultStatus.Success:
                        AuthenticateMessage = Resources.AuthenticateLicenseResultSuccess;
                        break;
                    case AuthenticateLicenseResultStatus.InvalidServerResponse:
                        AuthenticateMessage = string.Format(
                            Resources.AuthenticateLicenseResultInvalidServerResponse,
                            Environment.NewLine,
                            result.Message).Trim();
                        break;
                    case AuthenticateLicenseResultStatus.InvalidKey:
                        // A null message falls back to the status name, so the failure text always
                        // carries a reason.
                        reason = result.Message ?? result.Status.ToString();
                        AuthenticateMessage = string.Format(
                            Resources.AuthenticateLicenseResultFailed,
                            Environment.NewLine,
                            reason).Trim();
                        break;
                    // Any other status is reported exactly like an invalid key.
                    default:
                        reason = result.Message ?? result.Status.ToString();
                        AuthenticateMessage = string.Format(
                            Resources.AuthenticateLicenseResultFailed,
                            Environment.NewLine,
                            reason).Trim();
                        break;
                }
            }
        }

        private bool CanAuthenticateLicense()
        {
            return !string.IsNullOrEmpty(LicenseKey);
        }
    }
}
