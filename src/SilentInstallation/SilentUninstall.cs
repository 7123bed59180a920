/*
 * Drives an unattended uninstall with a state machine; OnStateDetected, OnPlanComplete and
 * OnApplyComplete, overridden from NonInteractiveInstaller, fire its triggers. The path runs from
 * Detecting to Detected, whose entry plans the app's chosen action. A successful plan moves to
 * Uninstalling and starts Apply. A successful apply moves to Uninstalled, which deauthenticates
 * the license unless the display is embedded, then shuts the engine down. Error reports lead to
 * Aborted, which also shuts down, and Canceled sets the cancel exit code before shutting down.
 */
using System;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Vellalia.eSankey.Installer.Bootstrap.StateMachine;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using IBootstrapperEngine = Vellalia.eSankey.Installer.Bootstrap.Services.IBootstrapperEngine;

namespace Vellalia.eSankey.Installer.Bootstrap.SilentInstallation
{
    internal class SilentUninstall : NonInteractiveInstaller
    {
        private readonly IBootstrapperApp m_App;
        private readonly IBootstrapperEngine m_Engine;
        private readonly IStateMachine<SilentUninstallState, SilentUninstallTrigger> m_StateMachine;

        public SilentUninstall(
            IBootstrapperApp app,
            IBootstrapperEngine engine,
            IInstallDetectionService installDetectionService,
            ILicenseService licenseService,
            IStateMachineFactory stateMachinefactory
        ) : base(app, engine, installDetectionService, licenseService)
        {
            if (installDetectionService == null)
            {
                throw new ArgumentNullException(nameof(installDetectionService));
            }

            m_App = app ?? throw new ArgumentNullException(nameof(app));
            m_Engine = engine ?? throw new ArgumentNullException(nameof(engine));
            m_StateMachine = CreateStateMachine(stateMachinefactory);
        }

        private IStateMachine<SilentUninstallState, SilentUninstallTrigger> CreateStateMachine(
            IStateMachineFactory stateMachinefactory
        )
        {
            // The machine starts in Detecting without running any entry action, because
            // StateMachine's constructor only stores the state.
            var stateMachine = stateMachinefactory.Create<SilentUninstallState, SilentUninstallTrigger>(
                SilentUninstallState.Detecting);

            stateMachine
                .For(SilentUninstallState.Detecting)
                .When(SilentUninstallTrigger.ReportDetected, SilentUninstallState.Detected)
                .Or(SilentUninstallTrigger.ReportError, SilentUninstallState.Aborted);

            stateMachine
                .For(SilentUninstallState.Detected)
                .OnEnter(() => m_Engine.PlanAction(m_App.Action))
                .When(SilentUninstallTrigger.Uninstall, SilentUninstallState.Uninstalling)
                .Or(SilentUninstallTrigger.ReportError, SilentUninstallState.Aborted);

            // Both exits from Uninstalling are guarded by the base class's InstallState. If it is
            // neither Applied nor Failed when a trigger fires, Fire finds no open transition and
            // the machine stays in Uninstalling.
            stateMachine
                .For(SilentUninstallState.Uninstalling)
                .When(SilentUninstallTrigger.ReportUninstalled, SilentUninstallState.Uninstalled,
                    () => InstallState == InstallState.Applied)
                .Or(SilentUninstallTrigger.ReportError, SilentUninstallState.Aborted,
                    () => InstallState == InstallState.Failed);

            stateMachine
                .For(SilentUninstallState.Uninstalled)
                .OnEnter(DeauthenticateLicense, () => m_App.Display != Display.Embedded)
                .OnEnter(Shutdown);

            stateMachine
                .For(SilentUninstallState.Canceled)
                .OnEnter(() =>
                {
                    // The Win32 "operation cancelled by user" code is reported as the bundle exit
                    // code.
                    m_Engine.FinalResult = ResultCode.CANCELED;
                })
                .OnEnter(Shutdown);

            stateMachine
                .For(SilentUninstallState.Aborted)
                .OnEnter(Shutdown);

            return stateMachine;
        }

        private void Shutdown()
        {
            m_App.ShutdownEngine();
        }

        protected override void OnPlanComplete(PlanCompleteEventArgs e)
        {
            // A non-negative status counts as success, as with HRESULTs. For example, 0 fires
            // Uninstall, while a negative error code fires ReportError.
            if (e.Status >= 0)
            {
                // The trigger fires before Apply starts, so the machine is already in Uninstalling
                // when the apply callbacks arrive.
                m_StateMachine.Fire(SilentUninstallTrigger.Uninstall);

                m_Engine.ApplyAction();
            }
            else
            {
                m_StateMachine.Fire(SilentUninstallTrigger.ReportError);
            }
        }

        protected override void OnStateDetected(InstallationStateDetectedEventArgs e, bool blocked)
        {
            // Either a blocked detection, as decided by the base class, or an unsuccessful detect
            // status sends the machine to Aborted.
            if (!blocked && e.MsiResult.Succeeded)
            {
                m_StateMachine.Fire(SilentUninstallTrigger.ReportDetected);
            }
            else
            {
                m_StateMachine.Fire(SilentUninstallTrigger.ReportError);
            }
        }

        protected override void OnApplyComplete(ApplyCompleteEventArgs e, bool succeeded)
        {
            // succeeded comes from the base class; the InstallState guards on Uninstalling must
            // also allow the trigger to move the machine.
            if (succeeded)
            {
                m_StateMachine.Fire(SilentUninstallTrigger.ReportUninstalled);
            }
            else
            {
                m_StateMachine.Fire(SilentUninstallTrigger.ReportError);
            }
        }
    }
}
