/*
 * Wraps a license provider so callers can check whether a license is stored, authenticate a key,
 * and deauthenticate the stored license. It turns provider results and exceptions into log entries
 * and AuthenticateLicenseResult values. Authenticate installs a license only when the provider
 * reports it valid and it carries authentication data. Deauthenticate removes the local license
 * only after the server-side deauthentication call returns. Each public method catches provider
 * exceptions, logs them, and falls back to false, an error result or no action.
 */
using System;
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Infralution.Licensing.Forms;

namespace Vellalia.eSankey.Installer.Bootstrap.Licensing
{
    internal class LicenseService : ILicenseService
    {
        private readonly ILicenseProvider m_LicenseProvider;
        private readonly ILogging m_Logger;

        public LicenseService(ILogging logger, ILicenseProvider licenseProvider)
        {
            m_LicenseProvider = licenseProvider ?? throw new ArgumentNullException(nameof(licenseProvider));
            m_Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// True only when a license file is found and reads back as a license; any exception from
        /// the provider is logged and reported as false.
        /// </summary>
        public bool Exists()
        {
            try
            {
                return m_LicenseProvider.TryReadLicense(out var _);
            }
            catch (Exception e)
            {
                m_Logger.Error("Failed to read authenticated license.", e);
                return false;
            }
        }

        public AuthenticateLicenseResult Authenticate(string licenseKey)
        {
            try
            {
                // Trimming comes before the empty check, so a key of only spaces such as "   "
                // becomes empty and gets the no-key message without reaching the provider; a null
                // key stays null and takes the same path.
                licenseKey = licenseKey?.Trim();
                if (string.IsNullOrEmpty(licenseKey))
                {
                    return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.InvalidKey, null,
                        Resources.MessageNoKey);
                }

                var license = m_LicenseProvider.AuthenticateKey(licenseKey);

                if (license == null)
                {
                    return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.InvalidKey, null,
                        Resources.MessageInvalidKey);
                }
                else
                {
                    // Every status other than Valid is logged by its enum name before it is mapped
                    // to a result below.
                    if (license.Status != AuthenticatedLicenseStatus.Valid)
                    {
                        m_Logger.Error("Authenticate license response: " + Enum.GetName(typeof(AuthenticatedLicenseStatus), license.Status) + ".");
                    }

                    switch (license.Status)
                    {
                        case AuthenticatedLicenseStatus.Valid:
                            // A valid status without authentication data is not installed and is
                            // reported as an invalid server response.
                            if (license.AuthenticationData != null)
                            {
                                m_LicenseProvider.InstallLicense(license);
                                m_Logger.Verbose("License installed.");

                                return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.Success);
                            }
                            else
                            {
                                return new AuthenticateLicenseResult(
                                    AuthenticateLicenseResultStatus.InvalidServerResponse);
                            }

                        case AuthenticatedLicenseStatus.Expired:
                            return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.LicenseExpired);

                        // Rejections tied to the key, machine, product or signature all get the
                        // same invalid-key message as a null license.
                        case AuthenticatedLicenseStatus.Deauthenticated:
                        case AuthenticatedLicenseStatus.InvalidComputerID:
                        case AuthenticatedLicenseStatus.InvalidProduct:
                        case AuthenticatedLicenseStatus.InvalidSignature:
                            return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.InvalidKey, null,
                                Resources.MessageInvalidKey);

                        case AuthenticatedLicenseStatus.AuthenticationFailed:
                        case AuthenticatedLicenseStatus.InvalidServer:
                            return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.AuthenticationFailed);

                        // Any status value not listed above maps to UnknownError.
                        default:
                            return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.UnknownError);
                    }
                }
            }
            catch (AuthenticationsExceededException)
            {
                // The provider reports these two cases by exception instead of by status; expiry
                // gets the same LicenseExpired result as an Expired status.
                m_Logger.Error("Authenticate license failed: Limit exceeded.");

                return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.AuthenticationsExceeded);
            }
            catch (LicenseExpiredException)
            {
                m_Logger.Error("Authenticate license failed: License is expired.");

                return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.LicenseExpired);
            }
            catch (Exception ex)
            {
                m_Logger.Error("Authenticate license failed.", ex);

                // Only this fallback passes the exception text on as the result message.
                return new AuthenticateLicenseResult(AuthenticateLicenseResultStatus.UnknownError, null, ex.Message);
            }
        }

        public void Deauthenticate()
        {
            try
            {
                // Nothing happens when no readable license exists.
                if (m_LicenseProvider.TryReadLicense(out var existingAuthenticatedLicense))
                    try
                    {
                        // The local license is uninstalled only after server deauthentication
                        // returns; if the deauthentication limit is exceeded, the installed
                        // license stays in place and only an error is logged.
                        m_LicenseProvider.DeauthenticateLicense(existingAuthenticatedLicense);
                        m_LicenseProvider.UninstallSankeyLicense();
                    }
                    catch (DeauthenticationsExceededException)
                    {
                        m_Logger.Error("Failed to deactivate license. The limit for deauthentications exceeded.");
                    }
            }
            catch (Exception e)
            {
                m_Logger.Error("Failed to deauthenticate license.", e);
            }
        }
    }
}
