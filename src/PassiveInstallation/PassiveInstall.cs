/*
 * Runs a silent install with no user choices: detection either starts planning or ends the
 * session, planning success starts apply, and a successful apply authenticates the license and
 * shuts down. The base class calls the three protected overrides with detection, plan and apply
 * results. Each override only fires a trigger, or starts apply, on the state machine configured
 * here. Every end state closes the user interface and the engine.
 */
using System;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.StateMachine;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using IBootstrapperEngine = Vellalia.eSankey.Installer.Bootstrap.Services.IBootstrapperEngine;

namespace Vellalia.eSankey.Installer.Bootstrap.PassiveInstallation
{
    internal class PassiveInstall : NonInteractiveInstaller
    {
        private const int ErrorCancelled = 1223;

        private readonly IPageManager m_PageManager;
        private readonly IBootstrapperApp m_App;
        private readonly IBootstrapperEngine m_Engine;
        private readonly ILogging m_Logger;
        private readonly IStateMachine<PassiveInstallState, PassiveInstallTrigger> m_StateMachine;

        public PassiveInstall(IBootstrapperApp app, IBootstrapperEngine engine, IInstallDetectionService installDetectionService, ILicenseService licenseService, ILogging logger, 
            IStateMachine<PassiveInstallState, PassiveInstallTrigger> stateMachine, IPageManager pageManager) 
            : base(app, engine, installDetectionService, licenseService)
        {
            if (installDetectionService == null) throw new ArgumentNullException("installDetectionService");

            m_PageManager = pageManager ?? throw new ArgumentNullException("pageManager");
            m_App = app ?? throw new ArgumentNullException("app");
            m_Engine = engine ?? throw new ArgumentNullException("engine");
            m_Logger = logger ?? throw new ArgumentNullException("logger");
            m_StateMachine = stateMachine;
            Configure(stateMachine);
        }

        /// <summary>
        /// A blocked result or an error during Detecting leads to Aborted, which shuts down without
        /// setting a final result here.
        /// </summary>
        private void Configure(IStateMachine<PassiveInstallState, PassiveInstallTrigger> statemachine)
        {
            statemachine.For(PassiveInstallState.Detecting)
                .When(PassiveInstallTrigger.OnNoInstallationDetected, PassiveInstallState.NotInstalled)
                .Or(PassiveInstallTrigger.OnDowngradeDetected, PassiveInstallState.Canceled)
                .Or(PassiveInstallTrigger.ReportBlocked, PassiveInstallState.Aborted)
                .Or(PassiveInstallTrigger.ReportError, PassiveInstallState.Aborted);
            statemachine.For(PassiveInstallState.NotInstalled)
                .OnEnter(BeginInstallation)
                .When(PassiveInstallTrigger.Install, PassiveInstallState.Installing)
                .Or(PassiveInstallTrigger.ReportError, PassiveInstallState.Aborted);
            statemachine.For(PassiveInstallState.Installing)
                .When(PassiveInstallTrigger.OnInstalled, PassiveInstallState.Installed)
                .Or(PassiveInstallTrigger.ReportError, PassiveInstallState.Aborted);
            // The license is authenticated only after a successful apply, before shutdown.
            statemachine.For(PassiveInstallState.Installed)
                .OnEnter(AuthenticateLicense)
                .OnEnter(Shutdown);

            statemachine.For(PassiveInstallState.Canceled)
                .OnEnter(() => FinalResult = ErrorCancelled)
                .OnEnter(Shutdown);
            statemachine.For(PassiveInstallState.Aborted)
                .OnEnter(Shutdown);
        }

        /// <summary>
        /// Plans whatever launch action the application was started with, not a fixed Install.
        /// </summary>
        private void BeginInstallation()
        {
            m_Engine.PlanAction(m_App.Action);
            m_PageManager.ShowProgressPage();

        }

        private void Shutdown()
        {
            m_Logger.Verbose("Automatically closing the window for non-interactive install");
            m_App.CloseUserInterface();
            m_App.ShutdownEngine();
        }

        /// <summary>
        /// Install is fired before ApplyAction so the machine is in Installing, the only state that
        /// accepts OnInstalled, when the apply result arrives. A non-negative status counts as
        /// success.
        /// </summary>
        protected override void OnPlanComplete(PlanCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                m_StateMachine.Fire(PassiveInstallTrigger.Install);
                m_Engine.ApplyAction();
            }
            else
            {
                m_StateMachine.Fire(PassiveInstallTrigger.ReportError);
            }
        }

        /// <summary>
        /// An existing installation is not reinstalled: the final result becomes ErrorCancelled and
        /// the run is stopped through the same ReportBlocked path as a blocked detection.
        /// </summary>
        protected override void OnStateDetected(InstallationStateDetectedEventArgs e, bool blocked)
        {
            if (blocked)
            {
                m_StateMachine.Fire(PassiveInstallTrigger.ReportBlocked);
            }
            else if (e.IsInstalled)
            {
                FinalResult = ErrorCancelled;
                m_StateMachine.Fire(PassiveInstallTrigger.ReportBlocked);
            }
            else if (e.MsiResult.Succeeded)
            {
                m_StateMachine.Fire(PassiveInstallTrigger.OnNoInstallationDetected);
            }
            else
            {
                m_StateMachine.Fire(PassiveInstallTrigger.ReportError);
            }
        }

        protected override void OnApplyComplete(ApplyCompleteEventArgs e, bool succeeded)
        {
            if (succeeded)
            {
                m_StateMachine.Fire(PassiveInstallTrigger.OnInstalled);
            }
            else
            {
                m_StateMachine.Fire(PassiveInstallTrigger.ReportError);
            }
        }
    }
}
