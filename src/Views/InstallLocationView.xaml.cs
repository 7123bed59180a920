/*
 * Hosts the install location page. Once the XAML is built, the supplied InstallLocationViewModel
 * becomes the data context for its bindings.
 */
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;
using System.Windows.Controls;

namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    internal partial class InstallLocationView : UserControl
    {
        public InstallLocationView(InstallLocationViewModel model)
        {
            InitializeComponent();

            DataContext = model;
        }      
    }
}
