/*
 * Runs an unattended install, driven by a state machine whose triggers come from the
 * bootstrapper's detect, plan and apply callbacks. Detecting moves to NotInstalled when nothing is
 * installed, and entering NotInstalled plans the app's action. A successful plan fires Install and
 * starts apply, and a successful apply reaches Installed, where license authentication and engine
 * shutdown are registered. Blocked detection, an existing installation or any reported error leads
 * to Aborted, which also shuts the engine down.
 */
using System;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.StateMachine;

namespace Vellalia.eSankey.Installer.Bootstrap.SilentInstallation
{
    internal class SilentInstall : NonInteractiveInstaller
    {
        private readonly IBootstrapperApp m_App;
        private readonly IBootstrapperEngine m_Engine;
        private readonly ILogging m_Logger;
        private readonly IStateMachine<SilentInstallState, SilentInstallTrigger> m_StateMachine;

        public SilentInstall(IBootstrapperApp app, IBootstrapperEngine engine,
            IInstallDetectionService installDetectionService, ILicenseService licenseService, ILogging logger,
            IStateMachineFactory stateMachinefactory) :
            base(app, engine, installDetectionService, licenseService)
        {
            if (installDetectionService == null) throw new ArgumentNullException(nameof(installDetectionService));

            m_App = app ?? throw new ArgumentNullException(nameof(app));
            m_Engine = engine ?? throw new ArgumentNullException(nameof(engine));
            m_Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            m_StateMachine = CreateStateMachine(stateMachinefactory);
        }

        private IStateMachine<SilentInstallState, SilentInstallTrigger> CreateStateMachine(
            IStateMachineFactory stateMachinefactory)
        {
            // Starts in Detecting; each For block below lists the triggers a state accepts and the
            // state each one leads to.
            var builder = stateMachinefactory.Create<SilentInstallState, SilentInstallTrigger>(SilentInstallState.Detecting);

            builder.For(SilentInstallState.Detecting)
                .When(SilentInstallTrigger.OnNoInstallationDetected, SilentInstallState.NotInstalled)
                .Or(SilentInstallTrigger.ReportBlocked, SilentInstallState.Aborted)
                .Or(SilentInstallTrigger.ReportError, SilentInstallState.Aborted);

            builder.For(SilentInstallState.NotInstalled)
                .OnEnter(() => m_Engine.PlanAction(m_App.Action))

                .When(SilentInstallTrigger.Install, SilentInstallState.Installing)
                .Or(SilentInstallTrigger.ReportError, SilentInstallState.Aborted);

            builder.For(SilentInstallState.Installing)
                .When(SilentInstallTrigger.OnInstalled, SilentInstallState.Installed)
                .Or(SilentInstallTrigger.ReportError, SilentInstallState.Aborted);

            // Both enter actions are registered in this order: authenticate the license, then shut
            // the engine down.
            builder.For(SilentInstallState.Installed)
                .OnEnter(AuthenticateLicense)
                .OnEnter(Shutdown);

            builder.For(SilentInstallState.Canceled)
                .OnEnter(() =>
                {
                    m_Engine.FinalResult = ResultCode.CANCELED;
                })
                .OnEnter(Shutdown);

            builder.For(SilentInstallState.Aborted)
                .OnEnter(Shutdown);

            return builder;
        }

        private void Shutdown()
        {
            m_App.ShutdownEngine();
        }

        protected override void OnPlanComplete(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanCompleteEventArgs e)
        {
            // Status is an HRESULT, so non-negative values mean the plan succeeded.
            if (e.Status >= 0)
            {
                // Install is fired before ApplyAction so the machine is already in Installing when
                // the apply-complete callback fires OnInstalled.
                m_StateMachine.Fire(SilentInstallTrigger.Install);
                m_Engine.ApplyAction();
            }
            else
            {
                m_StateMachine.Fire(SilentInstallTrigger.ReportError);
            }
        }

        protected override void OnStateDetected(InstallationStateDetectedEventArgs e, bool blocked)
        {
            if (blocked)
            {
                m_StateMachine.Fire(SilentInstallTrigger.ReportBlocked);
            }
            else if (e.IsInstalled)
            {
                // An existing installation is not reinstalled: FinalResult is set to CANCELED and
                // the blocked trigger moves the machine to Aborted.
                FinalResult = ResultCode.CANCELED;
                m_StateMachine.Fire(SilentInstallTrigger.ReportBlocked);
            }
            else if (e.MsiResult.Succeeded)
            {
                // Detection must find no installation and also report a successful MSI result; a
                // failed result is treated as an error.
                m_StateMachine.Fire(SilentInstallTrigger.OnNoInstallationDetected);
            }
            else
            {
                m_StateMachine.Fire(SilentInstallTrigger.ReportError);
            }
        }

        protected override void OnApplyComplete(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs e, bool succeeded)
        {
            if (succeeded)
            {
                m_StateMachine.Fire(SilentInstallTrigger.OnInstalled);
            }
            else
            {
                m_StateMachine.Fire(SilentInstallTrigger.ReportError);
            }
        }
    }
}
