using System;
using System.Windows.Controls;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    /// <summary>
    /// Switches the displayed setup page; implementations may run the switch on the UI dispatcher
    /// and skip it if the page is already shown.
    /// </summary>
    public interface IPageManager
    {
        /// <summary>
        /// Raised after the content page has changed.
        /// </summary>
        event EventHandler<SwitchedContentPageEventArgs> SwitchedContentPage;

        /// <summary>
        /// Gets the content page.
        /// </summary>
        /// <value>The content page.</value>
        UserControl ContentPage { get; }

        /// <summary>
        /// Shows the installation failed.
        /// </summary>
        void ShowInstallationFailed(string message = null);

        /// <summary>
        /// Shows the welcome page.
        /// </summary>
        void ShowWelcomePage(bool isBackOperation = false);

        /// <summary>
        /// Shows the license key page.
        /// </summary>
        void ShowLicenseKeyPage(bool isBackOperation = false);

        /// <summary>
        /// Shows the install location page.
        /// </summary>
        void ShowInstallLocationPage();

        /// <summary>
        /// Shows the progress page.
        /// </summary>
        void ShowProgressPage();

        /// <summary>
        /// Shows the installation finished.
        /// </summary>
        void ShowInstallationFinished();

        /// <summary>
        /// Shows the welcome page for uninstall.
        /// </summary>
        void ShowWelcomeToUninstallPage();

        /// <summary>
        /// Shows the uninstall finished page.
        /// </summary>
        void ShowUninstallFinishedPage();
    }
}
