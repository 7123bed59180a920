using System.Windows.Controls;
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    /// <summary>
    /// Interaction logic for WelcomeToUninstallView.xaml
    /// </summary>
    internal partial class WelcomeToUninstallView
    {
        /// <summary>
        /// The uninstall welcome page binds to the model passed in by the caller.
        /// </summary>
        public WelcomeToUninstallView(WelcomeToUninstallViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
