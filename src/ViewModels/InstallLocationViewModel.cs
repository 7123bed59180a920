/*
 * Backs the install-location page. The folder shown is read from and written to the engine's
 * install-directory variable, and a folder browser can replace it. Install only advances to the
 * next page, and back and cancel use the shared page commands. A Uac instance is created once and
 * exposed for the view.
 */
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using WinForms = System.Windows.Forms;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class InstallLocationViewModel : ViewModelBase
    {
        private readonly IBootstrapperEngine m_Engine;

        public InstallLocationViewModel(
            IBootstrapperEngine engine,
            IPageCommands commands) : base(commands)
        {
            m_Engine = engine;

            BackCommand = new DelegateCommand(PreviousPage);
            InstallCommand = new DelegateCommand(Install);
            CancelCommand = new DelegateCommand(Cancel);
            BrowseCommand = new DelegateCommand(Browse);

            Uac = new Uac();
        }

        public DelegateCommand BackCommand { get; }
        public DelegateCommand InstallCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand BrowseCommand { get; }

        public string InstallFolder
        {
            get => m_Engine.Variables.InstallDirectory;
            set
            {
                // An equal value returns early, so neither the engine write nor the change
                // notification happens.
                if (InstallFolder == value) return;

                m_Engine.Variables.InstallDirectory = value;
                OnPropertyChanged(nameof(InstallFolder));
            }
        }

        public Uac Uac { get; }

        private void PreviousPage()
        {
            Commands.Back();
        }

        private void Install()
        {
            Commands.NextPage();
        }

        private void Cancel()
        {
            Commands.Exit();
        }

        private void Browse()
        {
            // The dialog opens at the current folder. Cancelling leaves the variable unchanged,
            // and the using block disposes the dialog either way.
            using (var dialog = new WinForms.FolderBrowserDialog())
            {
                dialog.SelectedPath = InstallFolder;
                if (dialog.ShowDialog() == WinForms.DialogResult.OK)
                {
                    InstallFolder = dialog.SelectedPath;
                }
            }
        }
    }
}
