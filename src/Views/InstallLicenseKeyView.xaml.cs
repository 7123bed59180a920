/*
 * Hosts the license key page. It builds the XAML content, then makes the supplied view model the
 * binding source.
 */
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;
using System.Windows.Controls;

namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    internal partial class InstallLicenseKeyView : UserControl
    {
        public InstallLicenseKeyView(InstallLicenseKeyViewModel model)
        {
            InitializeComponent();

            DataContext = model;            
        }
    }
}
