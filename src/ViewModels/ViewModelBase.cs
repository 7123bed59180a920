/*
 * Common base for the installer's page view models. It keeps the page-navigation commands passed
 * in and raises PropertyChanged for the bindings of derived classes. Commands is stored as given,
 * without a null check.
 */
using System.ComponentModel;
using Vellalia.eSankey.Installer.Bootstrap.Services;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class ViewModelBase : INotifyPropertyChanged
    {
        public ViewModelBase(IPageCommands commands)
        {
            Commands = commands;
        }

        protected IPageCommands Commands { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke makes raising with no subscribers a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
