using System.Windows.Controls;
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    /// <summary>
    /// Interaction logic for UninstallFinishedView.xaml
    /// </summary>
    internal partial class UninstallFinishedView
    {
        /// <summary>
        /// The uninstall finished page binds to the model passed in by the caller.
        /// </summary>
        public UninstallFinishedView(UninstallFinishedViewModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
