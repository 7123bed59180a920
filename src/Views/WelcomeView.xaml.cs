/*
 * Code-behind for the welcome page; it loads its XAML and uses the given view model as the binding
 * source.
 */
using System.Windows.Controls;
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;
namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    /// <summary>
    /// Interaction logic for WelcomeView.xaml
    /// </summary>
    internal partial class WelcomeView
    {
        public WelcomeView(WelcomeViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
