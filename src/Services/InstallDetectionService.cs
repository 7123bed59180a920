/*
 * Runs Burn detection and turns its callbacks into a single StateDetected event. Detect subscribes
 * to the app's detect and plan events, then calls Engine.Detect. DetectBegin records whether the
 * bundle is installed, DetectRelatedBundle flags and cancels downgrades, and DetectComplete packs
 * those flags and the status code into InstallationStateDetectedEventArgs. While a run is in
 * progress, m_IsDetecting makes further Detect calls return early. Once attached, the
 * PlanRelatedBundle handler keeps requesting that related bundles be absent in every later plan.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    /// <summary>
    /// Immutable snapshot of one detection run, handed to StateDetected subscribers.
    /// </summary>
    public class InstallationStateDetectedEventArgs : EventArgs
    {
        public InstallationStateDetectedEventArgs(
            bool isInstalled,
            bool downgrading,
            int detectStatus,
            Bootstrap.MsiResult msiResult
        )
        {
            IsInstalled = isInstalled;
            Downgrading = downgrading;
            // DetectStatus is the raw status from DetectComplete, and MsiResult is that same code
            // interpreted.
            DetectStatus = detectStatus;
            MsiResult = msiResult;
        }

        public bool IsInstalled { get; }

        public bool Downgrading { get; }

        public int DetectStatus { get; }

        public Bootstrap.MsiResult MsiResult { get; }
    }

    internal class InstallDetectionService : IInstallDetectionService
    {
        private readonly Engine m_Engine;
        private readonly IBootstrapperApp m_Application;

        /// <summary>
        /// Set only when a downgrade is seen and never reset, so it stays true for any later Detect
        /// call on this instance.
        /// </summary>
        private bool m_Downgrading;
        private bool m_IsInstalled;
        private bool m_IsDetecting;

        public InstallDetectionService(
            Engine engine,
            IBootstrapperApp application
        )
        {
            m_Engine = engine ?? throw new ArgumentNullException(nameof(engine));
            m_Application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public event EventHandler<InstallationStateDetectedEventArgs> StateDetected;

        public void Detect()
        {
            // A Detect call made while detection runs does not restart the engine; its caller
            // receives the StateDetected raised by the run already in progress.
            if (m_IsDetecting)
            {
                return;
            }

            m_IsDetecting = true;

            // Handlers are removed before they are added, so a second Detect call after completion
            // does not subscribe them twice.
            m_Application.DetectRelatedBundle -= App_DetectRelatedBundle;
            m_Application.DetectRelatedBundle += App_DetectRelatedBundle;
            m_Application.DetectBegin -= App_DetectBegin;
            m_Application.DetectBegin += App_DetectBegin;
            m_Application.DetectComplete -= App_DetectComplete;
            m_Application.DetectComplete += App_DetectComplete;
            m_Application.PlanRelatedBundle -= AppPlanRelatedBundle;
            m_Application.PlanRelatedBundle += AppPlanRelatedBundle;

            m_Engine.Detect();
        }

        private void AppPlanRelatedBundle(object sender, PlanRelatedBundleEventArgs args)
        {
            // Every related bundle the engine reports is planned with RequestState.Absent, meaning
            // it is requested to be removed.
            args.State = RequestState.Absent;
        }

        private void App_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Status 0 becomes a successful MsiResult; the two reboot success codes are also
            // treated as success.
            var result = Bootstrap.MsiResult.FromStatusCode(e.Status);
            var args = new InstallationStateDetectedEventArgs(m_IsInstalled, m_Downgrading, e.Status, result);

            RaiseInstallationStateDetected(args);

            // The flag is cleared only after StateDetected handlers return, so a Detect call made
            // from inside a handler is ignored.
            m_IsDetecting = false;
        }

        private void RaiseInstallationStateDetected(InstallationStateDetectedEventArgs e)
        {
            StateDetected?.Invoke(this, e);
        }

        private void App_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            if (e.Operation == RelatedOperation.Downgrade)
            {
                m_Downgrading = true;

                // Cancel is handed back to Burn through e.Result, and m_Downgrading tells
                // subscribers why.
                e.Result = Result.Cancel;
            }
        }

        private void App_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            // Stored here and read later, when DetectComplete builds the event args.
            m_IsInstalled = e.Installed;
        }
    }
}
