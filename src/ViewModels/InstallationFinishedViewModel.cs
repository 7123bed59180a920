/*
 * Backs the page shown after a successful install. Finish exits the installer. Launch tries to
 * start the installed program from the engine's install directory and then exits as well. Both the
 * engine and the logger are required by the constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Services;

// ReSharper disable once CheckNamespace

namespace Vellalia.eSankey.Installer.Bootstrap.ViewModels
{
    internal class InstallationFinishedViewModel : ViewModelBase
    {
        private readonly IBootstrapperEngine m_Engine;
        private readonly ILogging m_Logger;

        public InstallationFinishedViewModel(
            IBootstrapperEngine engine,
            ILogging logger,
            IPageCommands commands) : base(commands)
        {
            m_Engine = engine ?? throw new ArgumentNullException(nameof(engine));
            m_Logger = logger ?? throw new ArgumentNullException(nameof(logger));

            LaunchCommand = new DelegateCommand(Launch);
            FinishCommand = new DelegateCommand(Finish);
        }

        public DelegateCommand FinishCommand { get; }

        public DelegateCommand LaunchCommand { get; }

        private void Finish()
        {
            Commands.Exit();
        }

        private void Launch()
        {
            try
            {
                // Built from the engine variable at click time; for example, an install directory
                // of C:\Apps\X gives C:\Apps\X\eSankey.exe.
                var executable = Path.Combine(m_Engine.Variables.InstallDirectory, "eSankey.exe");
                // A missing file is only logged, and nothing is shown to the user.
                if (!File.Exists(executable))
                {
                    m_Logger.Error($"Failed to launch file '{executable}'.", null);
                    return;
                }

                // UseShellExecute with the "open" verb hands the file to the Windows shell instead
                // of creating the process directly.
                new Process
                {
                    StartInfo =
                    {
                        FileName = executable,
                        UseShellExecute = true,
                        Verb = "open"
                    }
                }.Start();
            }
            finally
            {
                // Runs on every path: a missing file, a successful start, or an exception from
                // Start. The installer is therefore asked to exit after any launch attempt, and an
                // exception still propagates afterwards.
                Commands.Exit();
            }
        }
    }
}
