/*
 * Runs a silent uninstall: a successful, unblocked detection plans the launch action and shows
 * progress, a successful plan starts apply, and a successful apply deauthenticates the license and
 * shuts down. The base class calls the protected overrides with detection, plan and apply results.
 * Leaving Uninstalling also depends on the base class's InstallState property matching the
 * reported outcome.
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
    internal class PassiveUninstall : NonInteractiveInstaller
    {
        private const int ErrorCancelled = 1223;

        private readonly IPageManager m_PageManager;
        private readonly IBootstrapperApp m_App;
        private readonly IBootstrapperEngine m_Engine;
        private readonly IStateMachine<PassiveUninstallState, PassiveUninstallTrigger> m_StateMachine;

        public PassiveUninstall(IBootstrapperApp app, IBootstrapperEngine engine, IInstallDetectionService installDetectionService, ILicenseService licenseService,  
            IStateMachine<PassiveUninstallState, PassiveUninstallTrigger> stateMachine, IPageManager pageManager) 
            : base(app, engine, installDetectionService, licenseService)
        {
            if (installDetectionService == null) throw new ArgumentNullException("installDetectionService");

            m_PageManager = pageManager ?? throw new ArgumentNullException("pageManager");
            m_App = app ?? throw new ArgumentNullException("app");
            m_Engine = engine ?? throw new ArgumentNullException("engine");
            m_StateMachine = stateMachine;
            Configure(stateMachine);
        }

        private void Configure(IStateMachine<PassiveUninstallState, PassiveUninstallTrigger> statemachine)
        {
            statemachine.For(PassiveUninstallState.Detecting)
                .When(PassiveUninstallTrigger.ReportDetected, PassiveUninstallState.Detected)
                .Or(PassiveUninstallTrigger.ReportError, PassiveUninstallState.Aborted);
            statemachine.For(PassiveUninstallState.Detected)
                .OnEnter(BeginDeinstallation)
                .When(PassiveUninstallTrigger.Uninstall, PassiveUninstallState.Uninstalling)
                .Or(PassiveUninstallTrigger.ReportError, PassiveUninstallState.Aborted);
            // ReportUninstalled is taken only when InstallState is Applied, and ReportError only
            // when it is Failed, so a trigger that disagrees with InstallState does not take that
            // transition.
            statemachine.For(PassiveUninstallState.Uninstalling)
                .When(PassiveUninstallTrigger.ReportUninstalled, PassiveUninstallState.Uninstalled,
                    () => InstallState == InstallState.Applied)
                .Or(PassiveUninstallTrigger.ReportError, PassiveUninstallState.Aborted,
                    () => InstallState == InstallState.Failed);
            // The license is deauthenticated only after an uninstall that reached Uninstalled.
            statemachine.For(PassiveUninstallState.Uninstalled)
                .OnEnter(DeauthenticateLicense)
                .OnEnter(Shutdown);

            statemachine.For(PassiveUninstallState.Canceled)
                .OnEnter(() => m_Engine.FinalResult = ErrorCancelled)
                .OnEnter(Shutdown);
            statemachine.For(PassiveUninstallState.Aborted)
                .OnEnter(Shutdown);
        }

        private void BeginDeinstallation()
        {       
            m_Engine.PlanAction(m_App.Action);
            m_PageManager.ShowProgressPage();
        }

        private void Shutdown()
        {
            m_App.CloseUserInterface();
            m_App.ShutdownEngine();
        }

        protected override void OnPlanComplete(PlanCompleteEventArgs e)
        {
            if (e.Status >= 0)
            {
                // Uninstall is fired before ApplyAction so the machine is already in Uninstalling
                // when the apply result is reported. A non-negative status counts as success.
                m_StateMachine.Fire(PassiveUninstallTrigger.Uninstall);
                m_Engine.ApplyAction();
            }
            else
            {
                m_StateMachine.Fire(PassiveUninstallTrigger.ReportError);
            }
        }

        /// <summary>
        /// A blocked detection and a failed detection both lead through ReportError to Aborted.
        /// </summary>
        protected override void OnStateDetected(InstallationStateDetectedEventArgs e, bool blocked)
        {
            if (e.MsiResult.Succeeded && !blocked)
            {
                m_StateMachine.Fire(PassiveUninstallTrigger.ReportDetected);
            }
            else
            {
                m_StateMachine.Fire(PassiveUninstallTrigger.ReportError);
            }
        }

        protected override void OnApplyComplete(ApplyCompleteEventArgs e, bool succeeded)
        {
            if (succeeded)
            {
                m_StateMachine.Fire(PassiveUninstallTrigger.ReportUninstalled);
            }
            else
            {
                m_StateMachine.Fire(PassiveUninstallTrigger.ReportError);
            }
        }
    }
}
