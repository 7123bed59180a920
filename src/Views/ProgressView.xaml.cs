/*
 * Hosts the progress page. InitializeComponent builds the XAML, then the given ProgressViewModel
 * becomes the data context its bindings read.
 */
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;
using System.Windows.Controls;

namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    internal partial class ProgressView : UserControl
    {
        public ProgressView(ProgressViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
