/*
 * Outcomes of authenticating a licence key: success or one kind of failure.
 */
namespace Vellalia.eSankey.Installer.Bootstrap.Licensing
{
    public enum AuthenticateLicenseResultStatus
    {
        Success,
        InvalidKey,
        InvalidServerResponse,
        LicenseExpired,
        AuthenticationFailed,
        AuthenticationsExceeded,
        UnknownError
    }
}
