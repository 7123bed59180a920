using Infralution.Licensing.Forms;

namespace Vellalia.eSankey.Installer.Bootstrap.Licensing
{
    /// <summary>
    /// Reads, activates, installs and releases the licence file.
    /// </summary>
    public interface ILicenseProvider
    {
        bool TryReadLicense(out AuthenticatedLicense license);

        AuthenticatedLicense AuthenticateKey(string authenticationKey);

        void InstallLicense(AuthenticatedLicense license);

        void DeauthenticateLicense(AuthenticatedLicense license);

        void UninstallSankeyLicense();
    }
}
