/*
 * Code-behind for the install-finished page; it only loads its XAML and binds it to the given view
 * model.
 */
using System.Windows.Controls;
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;

namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    /// <summary>
    /// Interaction logic for InstallationFinishedView.xaml
    /// </summary>
    internal partial class InstallationFinishedView
    {
        public InstallationFinishedView(InstallationFinishedViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
