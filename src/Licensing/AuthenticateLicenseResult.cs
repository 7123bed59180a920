/*
 * Immutable value returned by license authentication: a status, plus an optional license holder
 * and message that stay null unless the caller passes them.
 */
namespace Vellalia.eSankey.Installer.Bootstrap.Licensing
{
    public struct AuthenticateLicenseResult
    {
        public AuthenticateLicenseResult(AuthenticateLicenseResultStatus status, string licenseHolder = null, string message = null)
        {
            Status = status;
            LicenseHolder = licenseHolder;
            Message = message;
        }

        public AuthenticateLicenseResultStatus Status { get; }

        public string LicenseHolder { get; }

        public string Message { get; }
    }
}
