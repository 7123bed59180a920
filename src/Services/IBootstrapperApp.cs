/*
 * Presents the bootstrapper application host to services. It re-exposes Burn's detect, plan,
 * apply, cache and execute callbacks as .NET events. It also offers engine shutdown, the main
 * window and its dispatcher, a message box helper, and the requested launch action and display
 * mode.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    public interface IBootstrapperApp
    {
        event EventHandler<DetectBeginEventArgs> DetectBegin;

        event EventHandler<DetectCompleteEventArgs> DetectComplete;

        event EventHandler<DetectPackageBeginEventArgs> DetectPackageBegin;

        event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

        event EventHandler<PlanPackageBeginEventArgs> PlanPackageBegin;

        event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;

        /// <summary>
        /// Handlers may change the requested state in the args; InstallDetectionService uses this
        /// to mark related bundles absent.
        /// </summary>
        event EventHandler<PlanRelatedBundleEventArgs> PlanRelatedBundle;

        event EventHandler<PlanCompleteEventArgs> PlanComplete;

        event EventHandler<ApplyBeginEventArgs> ApplyBegin;

        event EventHandler<ApplyCompleteEventArgs> ApplyComplete;

        event EventHandler<ErrorEventArgs> Error;

        event EventHandler<ExecuteFilesInUseEventArgs> ExecuteFilesInUse;

        event EventHandler<CacheAcquireProgressEventArgs> CacheAcquireProgress;

        event EventHandler<ProgressEventArgs> Progress;

        event EventHandler<ExecuteProgressEventArgs> ExecuteProgress;

        event EventHandler<ExecuteBeginEventArgs> ExecuteBegin;

        void ShutdownEngine();

        void CloseUserInterface();

        MessageBoxResult DisplayMessageBox(string message, string title, MessageBoxButton button, MessageBoxImage image);

        Window MainWindow { get; }

        Dispatcher MainWindowDispatcher { get; }

        /// <summary>
        /// Read by SilentUninstall when it plans on entering its Detected state.
        /// </summary>
        LaunchAction Action { get; set; }

        /// <summary>
        /// SilentUninstall skips license deauthentication when this is Display.Embedded.
        /// </summary>
        Display Display { get; }
    }
}
