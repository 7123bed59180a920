using System;
using System.Windows.Input;

namespace Vellalia.eSankey.Installer.Bootstrap.Helper
{
    /// <summary>
    /// A command that runs an action; without a can-execute function it can always run. WPF asks
    /// again whether it can run whenever CommandManager.InvalidateRequerySuggested is called.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action m_Execute;
        private readonly Func<bool> m_CanExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            m_Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            m_CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_CanExecute == null || m_CanExecute();
        }

        public void Execute(object parameter)
        {
            m_Execute();
        }
    }
}
