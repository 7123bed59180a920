namespace Vellalia.eSankey.Installer.Bootstrap.Licensing
{
    /// <summary>
    /// Activates, finds and releases the product licence.
    /// </summary>
    public interface ILicenseService
    {
        bool Exists();

        AuthenticateLicenseResult Authenticate(string licenseKey);

        void Deauthenticate();
    }
}
