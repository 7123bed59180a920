/*
 * Backs the uninstall welcome page. It reports whether a license is installed and offers a
 * checkbox to remove it. On uninstall it first deauthenticates the license when the box is ticked,
 * then moves to the next page. The checkbox starts from the engine's deauthenticate-license
 * variable.
 */
using System;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.Services;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class WelcomeToUninstallViewModel : ViewModelBase
    {
        private readonly ILicenseService m_LicenseService;
        /// <summary>
        /// Null until first read, then holds the license service's answer for the lifetime of this
        /// view model.
        /// </summary>
        private bool? m_UserHasInstalledLicense;

        public WelcomeToUninstallViewModel(
            IBootstrapperEngine engine,
            ILicenseService licenseService,
            IPageCommands pageCommands ) : base(pageCommands)
        {
            if (engine == null) throw new ArgumentNullException(nameof(engine));
            m_LicenseService = licenseService;

            UninstallCommand = new DelegateCommand(Uninstall);
            CancelCommand = new DelegateCommand(Cancel);

            Uac = new Uac();

            // Copied once; later changes to the checkbox stay in this property and are not written
            // back to the engine variables.
            IsUninstallLicenseChecked = engine.Variables.DeauthenticateLicense;
        }

        public Uac Uac { get; }
        public DelegateCommand UninstallCommand { get; }
        public DelegateCommand CancelCommand { get; }

        public bool UserHasInstalledLicense
        {
            get
            {
                // The license service is queried at most once, so later reads return the cached
                // answer even if the license state changes.
                if (!m_UserHasInstalledLicense.HasValue)
                {
                    m_UserHasInstalledLicense = m_LicenseService.Exists();
                }

                return m_UserHasInstalledLicense.Value;
            }
        }

        public bool IsUninstallLicenseChecked { get; set; }

        private void Uninstall()
        {
            // If the user wants the license to be deleted, we ensure this now.
            if (IsUninstallLicenseChecked)
            {
                // Called synchronously, so an exception here stops the move to the next page.
                m_LicenseService.Deauthenticate();
            }

            Commands.NextPage();
        }

        private void Cancel()
        {
            Commands.Exit();
        }
    }
}
