/*
 * Wraps the Burn engine behind IBootstrapperEngine and forwards plan, apply, elevate and log calls
 * to it. It also exposes the bundle variables through an InstallVariables built over the same
 * engine. Apply and Elevate receive the window handle captured by SetWindowHandle; until that
 * method runs, they get IntPtr.Zero.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    internal class BootstrapperEngine : IBootstrapperEngine
    {
        private readonly Engine m_Engine;
        private IntPtr m_WindowHandle = IntPtr.Zero;

        public BootstrapperEngine(Engine engine)
        {
            m_Engine = engine ?? throw new ArgumentNullException(nameof(engine));

            Variables = new InstallVariables(engine);
        }

        public IInstallVariables Variables { get; }

        /// <summary>
        /// Settable exit code slot; SilentUninstall stores the cancel result here.
        /// </summary>
        public int FinalResult { get; set; }

        public void SetWindowHandle(Window view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            // WindowInteropHelper.Handle is IntPtr.Zero until the window's HWND exists, so call
            // this after the window has been created.
            m_WindowHandle = new WindowInteropHelper(view).Handle;
        }

        /// <summary>
        ///     Creates a plan which represents what needs to be done for the chosen action.
        /// </summary>
        /// <param name="action"></param>
        public void PlanAction(LaunchAction action)
        {
            m_Engine.Plan(action);
        }

        /// <summary>
        ///     Executes the previously created plan.
        /// </summary>
        public void ApplyAction()
        {
            m_Engine.Apply(m_WindowHandle);
        }

        public void Log(LogLevel logLevel, string message)
        {
            m_Engine.Log(logLevel, message);
        }

        public void Elevate()
        {
            m_Engine.Elevate(m_WindowHandle);
        }
    }
}
