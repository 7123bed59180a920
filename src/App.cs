using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using IBootstrapperEngine = Vellalia.eSankey.Installer.Bootstrap.Services.IBootstrapperEngine;

namespace Vellalia.eSankey.Installer.Bootstrap
{
    public class App : System.Windows.Application
    {
        [STAThread]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var app = new App();
            app.Run();
        }
    }

    public class MsiResult
    {
        private MsiResult(int finalResult, bool rebootRequired, string errorMessage = null)
        {
            FinalResult = finalResult;
            RebootRequired = rebootRequired;
            ErrorMessage = errorMessage;
            Succeeded = finalResult >= 0;
        }

        public string ErrorMessage { get; }
        public int FinalResult { get; }
        public bool RebootRequired { get; }
        public bool Succeeded { get; }

        public static MsiResult FromStatusCode(int code)
        {
            string errorMessage = null;
            int finalResult = code;
            bool rebootRequired = false;

            switch (code)
            {
                case ResultCode.MSI_BUSY:
                case ResultCode.MSU_BUSY:
                    errorMessage = Resources.ErrorMsiResultBusy;
                    break;
                case ResultCode.BLOCK_REBOOT_PENDING_ONLY:
                    finalResult = ResultCode.SUCCESS_REBOOT_REQUIRED;
                    rebootRequired = true;
                    break;
                case ResultCode.BLOCK_REBOOT_REQUIRED:
                case ResultCode.BLOCK:
                    errorMessage = Resources.ErrorMsiResultReboot;
                    rebootRequired = true;
                    break;
                default:
                    break;
            }
            return new MsiResult(finalResult, rebootRequired, errorMessage);
        }

        public bool HasErrorMessage()
        {
            return !string.IsNullOrEmpty(ErrorMessage);
        }
    }

    internal class ResultCode
    {
        public const int SUCCESS = 0;
        public const int SUCCESS_REBOOT_REQUIRED = 3010;
        public const int MSI_BUSY = unchecked((int)0x80070652);
        public const int MSU_BUSY = unchecked((int)0x80240016);
        public const int BLOCK_REBOOT_REQUIRED = unchecked((int)0x8004C000);
        public const int BLOCK_REBOOT_PENDING_ONLY = unchecked((int)0x80048BC7);
        public const int BLOCK = unchecked((int)0x80044000);
        public const int CANCELED = 1223;
    }

    internal class NonInteractiveInstaller
    {
        private readonly IBootstrapperApp m_App;
        private readonly IBootstrapperEngine m_Engine;
        private readonly ILicenseService m_LicenseService;
        private InstallState m_PreApplyState;
        private InstallState m_State;

        protected NonInteractiveInstaller(
            IBootstrapperApp app,
            IBootstrapperEngine engine,
            IInstallDetectionService installDetectionService,
            ILicenseService licenseService)
        {
            if (installDetectionService == null)
                throw new ArgumentNullException("installDetectionService");

            this.m_App = app ?? throw new ArgumentNullException("app");
            this.m_Engine = engine ?? throw new ArgumentNullException("engine");
            this.m_LicenseService = licenseService ?? throw new ArgumentNullException("licenseService");
            WireUpEvents(installDetectionService);
        }

        public InstallState InstallState => m_State;

        protected int FinalResult
        {
            get { return m_Engine.FinalResult; }
            set { m_Engine.FinalResult = value; }
        }

        private void WireUpEvents(IInstallDetectionService installDetectionService)
        {
            installDetectionService.StateDetected += StateDetected;
            m_App.PlanComplete += App_PlanComplete;
            m_App.ApplyComplete += ApplyComplete;
            m_App.Error += App_Error;
            m_App.ExecuteFilesInUse += AppOnExecuteFilesInUse;
        }

        protected void AuthenticateLicense()
        {
            if (!m_LicenseService.Exists() && !string.IsNullOrEmpty(m_Engine.Variables.LicenseKey))
            {
                m_LicenseService.Authenticate(m_Engine.Variables.LicenseKey);
            }
        }

        protected void DeauthenticateLicense()
        {
            if (m_Engine.Variables.DeauthenticateLicense && m_LicenseService.Exists())
                m_LicenseService.Deauthenticate();
        }

        protected virtual void OnPlanComplete(PlanCompleteEventArgs e)
        {

        }

        protected virtual void OnApplyComplete(ApplyCompleteEventArgs e, bool succeeded)
        {

        }

        protected virtual void OnStateDetected(InstallationStateDetectedEventArgs e, bool blocked)
        {

        }

        private void StateDetected(object sender, InstallationStateDetectedEventArgs e)
        {
            bool blocked = false;
            
            if (e.MsiResult.RebootRequired)
            {
                FinalResult = e.MsiResult.FinalResult;
                blocked = true;
            }
            else if (e.Downgrading)
            {
                FinalResult = ResultCode.CANCELED;
                blocked = true;
            }
            else if (!e.MsiResult.Succeeded)
            {
                FinalResult = e.MsiResult.FinalResult;
            }

            OnStateDetected(e, blocked);
        }

        private void App_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status < 0)
                m_State = InstallState.Failed;
            else
            {
                m_PreApplyState = m_State;
                m_State = InstallState.Applying;
            }

            OnPlanComplete(e);
        }

        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            var result = MsiResult.FromStatusCode(e.Status);
            m_Engine.FinalResult = result.FinalResult;

            if (m_State != m_PreApplyState)
                m_State = e.Status < 0 ? InstallState.Failed : InstallState.Applied;

            if (m_State == InstallState.Applied)
                OnApplyComplete(e, true);
            else
                OnApplyComplete(e, false);
        }

        private void App_Error(object sender, ErrorEventArgs e)
        {
            lock (this)
            {
                if (m_State == InstallState.Applying && e.ErrorCode == ResultCode.CANCELED)
                {
                    m_State = m_PreApplyState;
                }
            }
        }

        private void AppOnExecuteFilesInUse(object sender, ExecuteFilesInUseEventArgs e)
        {
            e.Result = Result.Ok;
        }
    }
}
