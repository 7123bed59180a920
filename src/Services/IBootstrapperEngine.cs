using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    /// <summary>
    /// The Burn engine as the setup uses it: its variables, the exit code and the plan and apply
    /// steps.
    /// </summary>
    public interface IBootstrapperEngine
    {
        IInstallVariables Variables { get; }

        /// <summary>
        /// The exit code handed to the engine when setup quits.
        /// </summary>
        int FinalResult { get; set; }

        void SetWindowHandle(Window view);

        void PlanAction(LaunchAction action);

        void ApplyAction();

        void Log(LogLevel logLevel, string message);

        void Elevate();
    }
}
