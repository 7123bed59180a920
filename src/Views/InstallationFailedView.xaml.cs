/*
 * Shows the installation failure page bound to its view model. SetErrorMessage forwards error text
 * to that same model, so the page's bindings can show it.
 */
using Vellalia.eSankey.Installer.Bootstrap.ViewModels;
using System;
using System.Windows.Controls;

namespace Vellalia.eSankey.Installer.Bootstrap.Views
{
    /// <summary>
    /// Interaction logic for InstallationFailedView.xaml
    /// </summary>
    internal partial class InstallationFailedView : UserControl
    {
        readonly InstallationFailedViewModel m_Model;

        public InstallationFailedView(InstallationFailedViewModel model)
        {
            // A null model is rejected up front, because SetErrorMessage later calls through the
            // stored reference.
            if (model == null)
                throw new ArgumentNullException("model");

            InitializeComponent();
            m_Model = model;
            this.DataContext = model;
        }

        public void SetErrorMessage(string message)
        {
            m_Model.SetErrorMessage(message);
        }
    }
}
