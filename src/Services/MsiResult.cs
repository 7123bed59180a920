/*
 * Turns Burn completion codes into a result carrying the exit code, a success flag, a restart
 * request and a type. FromApplyComplete reads the apply event's status and restart flag.
 * FromStatusCode judges a bare status code, as detection does. Both factories set Message to an
 * empty string, and they assign the type only as Success or SuccessRestartRequired, whatever the
 * status.
 */
using System;
using Vellalia.eSankey.Installer.Bootstrap.ErrorHandling;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    public class MsiResult
    {
        public int ExitCode { get; }

        public bool Succeeded { get; }

        public MsiResultType Type { get; }

        public string Message { get; }

        public bool ShouldRestart { get; }

        private MsiResult(
            int exitCode,
            bool succeeded,
            MsiResultType type,
            string message,
            bool shouldRestart
        )
        {
            ExitCode = exitCode;
            Succeeded = succeeded;
            Type = type;
            Message = message;
            ShouldRestart = shouldRestart;
        }

        public static MsiResult FromApplyComplete(ApplyCompleteEventArgs e)
        {
            // A restart counts as requested when Burn reports it as required or as already
            // initiated.
            var shouldRestart = e.Restart is ApplyRestart.RestartRequired or ApplyRestart.RestartInitiated;

            return new MsiResult(
                e.Status,
                HResult.Succeeded(e.Status),
                shouldRestart
                    ? MsiResultType.SuccessRestartRequired
                    : MsiResultType.Success,
                string.Empty,
                shouldRestart);
        }

        public static MsiResult FromStatusCode(int status)
        {
            // These two Win32 codes are successes that also request a reboot; any other code but 0
            // is a failure.
            var shouldRestart = status is (int)Win32Error.ERROR_SUCCESS_REBOOT_REQUIRED or
                (int)Win32Error.ERROR_SUCCESS_REBOOT_INITIATED;

            return new MsiResult(
                status,
                status == 0 || shouldRestart,
                shouldRestart
                    ? MsiResultType.SuccessRestartRequired
                    : MsiResultType.Success,
                string.Empty,
                shouldRestart);
        }
    }

    /// <summary>
    /// Outcome category carried by MsiResult.Type.
    /// </summary>
    public enum MsiResultType
    {
        Success,
        SuccessRestartRequired,
        Error
    }
}
