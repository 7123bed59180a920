/*
 * Sets the UI culture, then runs a WiX bootstrapper application so that only one setup process
 * runs at a time. A named mutex decides whether this process goes on; if another copy holds it,
 * that copy's window is brought to the front and this one cancels. Otherwise RunCore builds the
 * engine wrapper, applies command-line variables, runs detection, shows the WPF shell for passive
 * or full display, and pumps the dispatcher until ShutdownEngine stops it. The static dispatcher
 * and the shell window are shared with the window and message-box members, which marshal their
 * work onto that thread.
 */
using System;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.Views;
using CommonServiceLocator;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using MessageBox = System.Windows.MessageBox;

[assembly: BootstrapperApplication(typeof(Vellalia.eSankey.Installer.Bootstrap.Startup))]

namespace Vellalia.eSankey.Installer.Bootstrap
{
	public class Startup : BootstrapperApplication, IBootstrapperApp
	{
        private Window m_Shell;
        /// <summary>
        /// When set, this overrides Command.Action; while null, Action reads the command line.
        /// </summary>
        private LaunchAction? m_Action;
        /// <summary>
        /// Assigned in RunCore, so it is null until then and the members that use it must not run
        /// earlier.
        /// </summary>
        private static Dispatcher m_Dispatcher;
        public static Dispatcher Dispatcher
        {
            get { return m_Dispatcher; }
        }

        protected override void Run()
        {
            InitializeUILanguage();

            bool createdNew;

            // The mutex is held for the whole run, so a second launch sees createdNew as false
            // until this process leaves the using block.
            using (new Mutex(true, "e!Sankey Setup Mutex - 3c6f8593-f160-439d-95f8-b88f764050bd", out createdNew))
            {
                // An embedded uninstall skips the single-instance check and runs even while
                // another setup holds the mutex.
                var isEmbeddedUninstall = Action == LaunchAction.Uninstall && Display == Display.Embedded;

                if (createdNew || isEmbeddedUninstall)
                {
                    RunCore();
                }
                else
                {
                    var currentProcess = System.Diagnostics.Process.GetCurrentProcess();

                    // Other copies are found by process name only.
                    var processes = System.Diagnostics.Process.GetProcessesByName(currentProcess.ProcessName);

                    foreach (var process in processes)
                    {
                        if (process.Id != currentProcess.Id)
                        {
                            Win32.SetForegroundWindow(process.MainWindowHandle);
                            // The engine quits from inside the loop, so a second match only
                            // repeats the call.
                            Engine.Quit(ResultCode.CANCELED);
                        }
                    }
                }
            }
        }

        private void InitializeUILanguage()
        {
            var language = CultureInfo.GetCultureInfo(GetLangId());
            Thread.CurrentThread.CurrentCulture = language;
            Thread.CurrentThread.CurrentUICulture = language;

            // Without this, WPF elements keep their default language and format values
            // independently of the chosen culture.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(language.Name)));

            Resources.Culture = language;
        }

        private void RunCore()
        {
            m_Dispatcher = Dispatcher.CurrentDispatcher;

            // The engine is created before parsing so its variables exist; command-line values
            // then overwrite them.
            var engine = BootstrapperInitialization.CreateInitializedEngine(this, Engine, m_Dispatcher);
            ParseCommandLine(engine.Variables);

            if (Command.Action == LaunchAction.Help)
            {
                DisplayMessageBox(Resources.HelpText, Resources.HelpCaption, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Detection runs before any window appears, including in modes that show no shell.
                ServiceLocator.Current.GetInstance<IInstallDetectionService>()
                    .Detect();

                // Other display modes get no window but still enter Dispatcher.Run, so some other
                // code must call ShutdownEngine for RunCore to return.
                if ((Command.Display == Display.Passive) || (Command.Display == Display.Full))
                {
                    m_Shell = GetShell();
                    m_Shell.Show();
                    engine.SetWindowHandle(m_Shell);
                }

                Dispatcher.Run();
            }

            // The help branch also reaches this, so the engine quits with whatever FinalResult
            // holds.
            Engine.Quit(engine.FinalResult);
        }

        public LaunchAction Action
        {
            get { return m_Action ?? Command.Action; }
            set { m_Action = value; }
        }

        public Display Display
        {
            get { return Command.Display; }
        }

        public Window MainWindow
        {
            get { return m_Shell; }
        }

        public Dispatcher MainWindowDispatcher
        {
            get { return m_Dispatcher; }
        }

        public void CloseUserInterface()
        {
            if (m_Shell != null)
            {
                // Close is queued rather than waited on, so callers on any thread return at once.
                m_Dispatcher.BeginInvoke(new System.Action(() => m_Shell?.Close()));
            }
        }

        public MessageBoxResult DisplayMessageBox(string message, string title, MessageBoxButton button, MessageBoxImage image)
        {
            var result = MessageBoxResult.None;

            // Invoke is synchronous, so result is assigned before it is returned; passing the
            // shell as owner ties the box to that window.
            m_Dispatcher.Invoke(new System.Action(() =>
                                                        {
                                                            if (m_Shell != null)
                                                            {
                                                                result = MessageBox.Show(m_Shell, message, title, button, image);
                                                            }
                                                            else
                                                            {
                                                                result = MessageBox.Show(message, title, button, image);
                                                            }
                                                        }));

            return result;
        }

        public void ShutdownEngine()
        {
            // This ends Dispatcher.Run in RunCore, which then quits the engine.
            m_Dispatcher.InvokeShutdown();
        }

        /// <summary>
        /// For "/langId=1031" the prefix matches case-insensitively and 1031 is returned if it is a
        /// known culture id; a non-numeric or unknown id moves on to the next argument.
        /// </summary>
        private int GetLangId()
        {
            var args = Command.GetCommandLineArgs();

            foreach (var arg in args)
            {
                int langId;
                const string idPrefix = "/langId=";
                if (arg.StartsWith(idPrefix, StringComparison.InvariantCultureIgnoreCase) && Int32.TryParse(arg.Substring(idPrefix.Length), out langId))
                {
                    try
                    {
                        return CultureInfo.GetCultureInfo(langId).LCID;
                    }
                    catch (CultureNotFoundException)
                    {
                        // Not a known culture id, so it counts as no valid /langId= argument.
                    }
                }
            }

            // Int32.Parse throws if the engine's formatted value is not an integer.
            return Int32.Parse(Engine.FormatString("[SystemLanguageID]"));
        }

        /// <summary>
        /// Keys match case-insensitively, and a key given twice keeps its last value. Splitting at
        /// the first '=' only keeps any '=' inside the value, so LicenseKey="AB=CD" yields AB=CD
        /// after the quotes are trimmed.
        /// </summary>
        private void ParseCommandLine(IInstallVariables variables)
        {
            var args = Command.GetCommandLineArgs();

            foreach (var arg in args)
            {
                if (arg.StartsWith("InstallFolder=", StringComparison.InvariantCultureIgnoreCase))
                {
                    var pair = arg.Split(new[] {'='}, 2);
                    if (pair.Length == 2)
                    {
                        variables.InstallDirectory = pair[1];
                    }
                }
                else if (arg.StartsWith("DeauthenticateLicense=", StringComparison.InvariantCultureIgnoreCase))
                {
                    var pair = arg.Split(new[] { '=' }, 2);
                    bool deauthenticate;
                    // Boolean.TryParse accepts only true or false, so a value such as yes leaves
                    // the variable unchanged.
                    if (pair.Length == 2 && !String.IsNullOrEmpty(pair[1]) && Boolean.TryParse(pair[1], out deauthenticate))
                    {
                        variables.DeauthenticateLicense = deauthenticate;
                    }
                }
                else if (arg.StartsWith("LicenseKey=", StringComparison.InvariantCultureIgnoreCase))
                {
                    var pair = arg.Split(new[] { '=' }, 2);
                    if (pair.Length == 2)
                    {
                        variables.LicenseKey = pair[1].Trim('"', '\'');
                    }
                }
            }
        }

        private Window GetShell()
        {
            // The view is resolved once and cached, so later calls return the same window.
            return m_Shell ?? (m_Shell = ServiceLocator.Current.GetInstance<InstallView>());
        }
        
	}
}
