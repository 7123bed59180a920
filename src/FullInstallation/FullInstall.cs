/*
 * Runs the interactive install and uninstall wizard as a state machine whose entry actions show
 * pages and start engine work. Detection, plan, apply, error and files-in-use events from the
 * bootstrapper are turned into triggers, and user commands fire the others. A detected
 * installation, or an Uninstall launch action, leads to the uninstall branch; otherwise the wizard
 * goes welcome, license key, install location, then installing. Alongside the state machine,
 * m_State follows the plan/apply phase so that a cancel raised during apply ends as an error
 * instead of a success. m_LastErrorMessage, filled by several handlers, is what the Failed page
 * shows.
 */
using System;
using System.Windows;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.StateMachine;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using LaunchAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction;
using Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result;
using IBootstrapperEngine = Vellalia.eSankey.Installer.Bootstrap.Services.IBootstrapperEngine;

namespace Vellalia.eSankey.Installer.Bootstrap.FullInstallation
{
    internal class FullInstall
    {
        /// <summary>
        /// Written to the engine's FinalResult when Canceled is entered, and compared with
        /// App_Error codes to spot a cancel during apply.
        /// </summary>
        private const int ErrorCancelled = 1223;

        private readonly IPageManager m_PageManager;
        private readonly IBootstrapperApp m_App;
        private readonly IBootstrapperEngine m_Engine;
        private readonly IStateMachine<FullInstallState, FullInstallTrigger> m_StateMachine;
        private readonly ILicenseService m_LicenseService;
        /// <summary>
        /// Follows the plan/apply phase, separate from the state machine: set to Applying when
        /// planning succeeds, then to Applied or Failed when apply completes.
        /// </summary>
        private InstallState m_State;
        /// <summary>
        /// Holds the value m_State had just before applying started. App_Error restores it on a
        /// cancel, and ApplyComplete treats an unchanged m_State as "apply was cancelled".
        /// </summary>
        private InstallState m_PreApplyState;
        /// <summary>
        /// Remembers the last files-in-use answer so that a stored Ignore is passed on without
        /// asking again.
        /// </summary>
        private Result m_LastFilesInUseResult;
        private bool m_IsUninstall;
        /// <summary>
        /// Set on every state change to whether the trigger was Back; the welcome and license pages
        /// receive it when they are shown.
        /// </summary>
        private bool m_IsBackOperation;
        /// <summary>
        /// Filled by detection, plan, apply and error handlers; the Failed page shows whatever was
        /// stored last, even if it came from an earlier event.
        /// </summary>
        private string m_LastErrorMessage;

        public FullInstall(IBootstrapperApp app, IBootstrapperEngine engine, IInstallDetectionService installDetectionService, 
            IStateMachine<FullInstallState, FullInstallTrigger> stateMachine, IPageManager pageManager, ILicenseService licenseService)
        {
            if (installDetectionService == null) throw new ArgumentNullException("installDetectionService");

            m_PageManager = pageManager ?? throw new ArgumentNullException("pageManager");
            m_App = app ?? throw new ArgumentNullException("app");
            m_Engine = engine ?? throw new ArgumentNullException("engine");
            WireUpEvents(installDetectionService);

            m_StateMachine = stateMachine;
            m_StateMachine.StateChanged += StateMachine_StateChanged;

            m_LicenseService = licenseService ?? throw new ArgumentNullException("licenseService");
            Configure(stateMachine);
        }

        private void Configure(IStateMachine<FullInstallState, FullInstallTrigger> statemachine)
        {
            // Detecting has no entry action; it is left only by the triggers that OnStateDetected
            // fires.
            statemachine.For(FullInstallState.Detecting)
                .When(FullInstallTrigger.ReportNoInstallationDetected, FullInstallState.NotInstalled)
                .Or(FullInstallTrigger.ReportInstallationDetected, FullInstallState.InstallationDetected)
                .Or(FullInstallTrigger.ReportBlocked, FullInstallState.Failed)
                .Or(FullInstallTrigger.ReportError, FullInstallState.Failed);
            // The license service is asked again on each NextPage. If no license exists, Next goes
            // to the license key page; if one exists, that page is skipped and Next goes straight
            // to the install location.
            statemachine.For(FullInstallState.NotInstalled)
                .OnEnter(DisplayWelcomePage)
                .When(FullInstallTrigger.NextPage, FullInstallState.InstallingLicenseKey,
                        () => !m_LicenseService.Exists())
                .Or(FullInstallTrigger.NextPage, FullInstallState.SelectingTargetLocation,
                        () => m_LicenseService.Exists())
                .Or(FullInstallTrigger.Exit, FullInstallState.Canceled)
                .Or(FullInstallTrigger.ReportError, FullInstallState.Failed);
            statemachine.For(FullInstallState.InstallingLicenseKey)
                .OnEnter(DisplayLicenseKeyPage)
                .When(FullInstallTrigger.NextPage, FullInstallState.SelectingTargetLocation)
                .Or(FullInstallTrigger.Exit, FullInstallState.Canceled)
                .Or(FullInstallTrigger.Back, FullInstallState.NotInstalled);
            // Back mirrors the guard on NotInstalled, so a user who skipped the license page also
            // skips it on the way back.
            statemachine.For(FullInstallState.SelectingTargetLocation)
                .OnEnter(DisplayInstallLocationPage)
                .When(FullInstallTrigger.NextPage, FullInstallState.Installing)
                .Or(FullInstallTrigger.Exit, FullInstallState.Canceled)
                .Or(FullInstallTrigger.Back, FullInstallState.InstallingLicenseKey,
                        () => !m_LicenseService.Exists())
                .Or(FullInstallTrigger.Back, FullInstallState.NotInstalled,
                        () => m_LicenseService.Exists());
            // Planning starts on entry; App_PlanComplete then starts apply, and ApplyComplete
            // fires ReportInstalled or ReportError to leave this state.
            statemachine.For(FullInstallState.Installing)
                .OnEnter(() => m_Engine.PlanAction(LaunchAction.Install))
                .OnEnter(DisplayProgressPage)
                .When(FullInstallTrigger.ReportInstalled, FullInstallState.Installed)
                .Or(FullInstallTrigger.ReportError, FullInstallState.Failed);
            statemachine.For(FullInstallState.Installed)
                .OnEnter(DisplayInstallationFinishedPage)
                .When(FullInstallTrigger.Exit, FullInstallState.Finished);

            // Setting m_IsUninstall here makes ApplyComplete fire ReportUninstalled instead of
            // ReportInstalled. This branch has no Back transition.
            statemachine.For(FullInstallState.InstallationDetected)
                .OnEnter(() => m_IsUninstall = true)
                .OnEnter(DisplayWelcomeToUninstallPage)
                .When(FullInstallTrigger.NextPage, FullInstallState.Uninstalling)
                .Or(FullInstallTrigger.Exit, FullInstallState.Canceled);
            statemachine.For(FullInstallState.Uninstalling)
                .OnEnter(() => m_Engine.PlanAction(LaunchAction.Uninstall))
                .OnEnter(DisplayProgressPage)
                .When(FullInstallTrigger.ReportUninstalled, FullInstallState.Uninstalled)
                .Or(FullInstallTrigger.ReportError, FullInstallState.Failed);           
            statemachine.For(FullInstallState.Uninstalled)
                .OnEnter(DisplayUninstallFinishedPage)
                .When(FullInstallTrigger.Exit, FullInstallState.Finished);


            // Shows m_LastErrorMessage and waits for Exit, as Installed and Uninstalled do.
            statemachine.For(FullInstallState.Failed)
                .OnEnter(() => m_PageManager.ShowInstallationFailed(m_LastErrorMessage))
                .When(FullInstallTrigger.Exit, FullInstallState.Finished);
            // Canceled has no outgoing transitions: it records ErrorCancelled as the final result
            // and shuts down at once.
            statemachine.For(FullInstallState.Canceled)
                .OnEnter(() => m_Engine.FinalResult = ErrorCancelled)
                .OnEnter(Shutdown);
            statemachine.For(FullInstallState.Finished)
                .OnEnter(Shutdown);
        }


        private void WireUpEvents(IInstallDetectionService installDetectionService)
        {
            installDetectionService.StateDetected += OnStateDetected;
            m_App.PlanComplete += App_PlanComplete;
            m_App.ApplyComplete += ApplyComplete;
            m_App.Error += App_Error;
            m_App.ExecuteFilesInUse += AppOnExecuteFilesInUse;
        }

        private void DisplayUninstallFinishedPage()
        {
            m_PageManager.ShowUninstallFinishedPage();
        }


        private void DisplayWelcomeToUninstallPage()
        {
            m_PageManager.ShowWelcomeToUninstallPage();
        }

        /// <summary>
        /// Closes the user interface first and then shuts down the engine.
        /// </summary>
        private void Shutdown()
        {
            m_App.CloseUserInterface();
            m_App.ShutdownEngine();
        }

        private void DisplayInstallationFinishedPage()
        {
            m_PageManager.ShowInstallationFinished();
        }

        private void DisplayProgressPage()
        {
            m_PageManager.ShowProgressPage();
            
        }

        private void DisplayLicenseKeyPage()
        {
            m_PageManager.ShowLicenseKeyPage(m_IsBackOperation);
        }

        private void DisplayInstallLocationPage()
        {
            m_PageManager.ShowInstallLocationPage();
        }

        private void DisplayWelcomePage()
        {
            m_PageManager.ShowWelcomePage(m_IsBackOperation);
        }

        private void App_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // A successful plan saves the current phase in m_PreApplyState before switching to
            // Applying, then starts apply. A failed plan stores the error text and fires
            // ReportError, which leads to Failed from Installing or Uninstalling.
            var result = MsiResult.FromStatusCode(e.Status);
            m_Engine.FinalResult = result.FinalResult;
            if (result.Succeeded)
            {
                m_PreApplyState = m_State;
                m_State = InstallState.Applying;
                m_Engine.ApplyAction();
            }
            else
            {
                m_LastErrorMessage = result.ErrorMessage;
                m_State = InstallState.Failed;
                m_StateMachine.Fire(FullInstallTrigger.ReportError);
            }
        }

        /// <summary>
        /// The checks run in priority order: a required reboot blocks first, then a downgrade,
        /// which replaces any detection message with the new-version text. A successful result then
        /// chooses a branch, and anything else is an error. An error message found in the result is
        /// kept even when a later branch is not an error.
        /// </summary>
        private void OnStateDetected(object sender, InstallationStateDetectedEventArgs e)
        {
            if (e.MsiResult.HasErrorMessage())
            {
                m_LastErrorMessage = e.MsiResult.ErrorMessage;
            }
            if (e.MsiResult.RebootRequired)
            {
                m_StateMachine.Fire(FullInstallTrigger.ReportBlocked);
            }
            else if (e.Downgrading)
            {
                m_LastErrorMessage = Resources.ErrorMessageNewVersionAlreadyInstalled;
                m_StateMachine.Fire(FullInstallTrigger.ReportBlocked);
            }
            else if (e.MsiResult.Succeeded)
            {
                // An Uninstall launch action goes to the uninstall branch even when IsInstalled is
                // false.
                if (m_App.Action == LaunchAction.Uninstall)
                {
                    m_StateMachine.Fire(FullInstallTrigger.ReportInstallationDetected);
                }
                else if (e.IsInstalled)
                {
                    m_StateMachine.Fire(FullInstallTrigger.ReportInstallationDetected);
                }
                else
                {
                    m_StateMachine.Fire(FullInstallTrigger.ReportNoInstallationDetected);
                }
            }
            else
            {
                m_StateMachine.Fire(FullInstallTrigger.ReportError);
            }
        }

        /// <summary>
        /// Status is mapped to FinalResult and a message. The outcome is then decided from m_State,
        /// not from the state machine.
        /// </summary>
        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            var result = MsiResult.FromStatusCode(e.Status);
            if (result.HasErrorMessage())
            {
                m_LastErrorMessage = result.ErrorMessage;
            }
            m_Engine.FinalResult = result.FinalResult;
            // Example: a plan succeeds with m_State = X, so m_PreApplyState = X and m_State =
            // Applying. If App_Error then reports ErrorCancelled, m_State is set back to X, this
            // block is skipped, and, unless X is Applied, ReportError is fired. Without a cancel,
            // a status of 0 or more gives Applied and a negative status gives Failed.
            if (m_State != m_PreApplyState)
            {

               m_State = e.Status >= 0 ? InstallState.Applied : InstallState.Failed;
            }
            if (m_State == InstallState.Applied)
            {
                if (m_IsUninstall)
                {
                    m_StateMachine.Fire(FullInstallTrigger.ReportUninstalled);
                }
                else
                {
                    m_StateMachine.Fire(FullInstallTrigger.ReportInstalled);
                }
            }
            else
            {
                m_StateMachine.Fire(FullInstallTrigger.ReportError);
            }
        }

        /// <summary>
        /// A cancel code during Applying rolls m_State back instead of recording a message; any
        /// other error only stores its message and leaves the outcome to ApplyComplete.
        /// </summary>
        private void App_Error(object sender, ErrorEventArgs e)
        {
            lock (this)
            {
                if (m_State == InstallState.Applying && e.ErrorCode == ErrorCancelled)
                {
                    m_State = m_PreApplyState;
                }
                else
                {
                    m_LastErrorMessage = e.ErrorMessage;
                }
            }
        }

        /// <summary>
        /// OK in the dialog answers Retry; Cancel, or closing the box, answers Cancel. The answer
        /// is stored for the next event and handed to the engine through e.Result.
        /// </summary>
        private void AppOnExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs e)
        {
            Result result = Result.Error;
            if (Result.Ignore == m_LastFilesInUseResult)
            {
                result = m_LastFilesInUseResult;
            }
            else
            {
                // The resource format gets a line break as {0} and the joined file names as {1}.
                string messageBoxText = string.Format(Resources.ErrorMessageFileInUse, Environment.NewLine, GetApplicationNamesString(e));
                MessageBoxResult messageBoxResult = m_App.DisplayMessageBox(messageBoxText, Resources.ErrorCaption,
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    result = Result.Retry;
                }
                else
                {
                    result = Result.Cancel;
                }
            }
            m_LastFilesInUseResult = result;
            e.Result = result;
        }

        /// <summary>
        /// Joins the non-empty entries with ", ": for example "a", "", "b" gives "a, b", and an
        /// empty list gives "".
        /// </summary>
        private string GetApplicationNamesString(ExecuteFilesInUseEventArgs e)
        {
            string appNames = "";
            foreach (string app in e.Files)
            {
                if (!String.IsNullOrEmpty(app))
                {
                    appNames += String.IsNullOrEmpty(appNames) ? app : ", " + app;
                }
            }

            return appNames;
        }

        /// <summary>
        /// Any trigger other than Back clears the flag again, so it only describes the most recent
        /// move.
        /// </summary>
        private void StateMachine_StateChanged(object sender, StateChangedEventArgs<FullInstallTrigger> e)
        {
            m_IsBackOperation = e.Trigger == FullInstallTrigger.Back;
        }
    }
   
}
