/*
 * Reads and writes Burn bundle variables through the engine's StringVariables and
 * VersionVariables. InstallDirectory goes to the engine on every get and set, and its value is
 * expanded with FormatString. DeauthenticateLicense and LicenseKey are cached locally. Setting
 * either only changes the cache and never writes the engine variable, while a suitable engine read
 * fills the cache. Version is read once from WixBundleVersion and kept.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    internal class InstallVariables : IInstallVariables
    {
        /// <summary>
        /// This variable contains the installation directory. It is usually passed
        /// by the silent command line for example:
        /// 
        /// .\Setup.exe /install /quiet InstallFolder="c:\Program Files (x86)\Company\Product"
        ///
        /// Must be passed via custom section as it is handled as a standard variable and don't forwarded to
        /// the wix setup custom action.
        /// </summary>
        public const string BurnBundleInstallDirectoryVariable = "InstallFolder";

        /// <summary>
        /// Bundle variable read by DeauthenticateLicense; a value bool.TryParse accepts, such as
        /// "True" or "false", is honoured.
        /// </summary>
        public const string DeauthenticateLicenseVariable = "DeauthenticateLicense";

        public const string LicenseKeyVariable = "LicenseKey";

        private const string BurnBundleVersionVariable = "WixBundleVersion";

        private readonly Engine m_Engine;
        private bool? m_DeauthenticateLicense;
        private string m_LicenseKey;
        private Version m_Version;

        public InstallVariables(Engine engine)
        {
            if (engine == null)
            {
                throw new ArgumentNullException(nameof(engine));
            }

            m_Engine = engine;
        }

        public string InstallDirectory
        {
            get
            {
                // A missing variable yields null, while an empty value is returned unchanged
                // without formatting.
                if (!m_Engine.StringVariables.Contains(BurnBundleInstallDirectoryVariable))
                {
                    return null;
                }

                var installFolder = m_Engine.StringVariables[BurnBundleInstallDirectoryVariable];
                if (string.IsNullOrEmpty(installFolder))
                {
                    return installFolder;
                }

                // FormatString expands bracketed variable references in the stored value, so a
                // path written with [SomeVariable] comes back resolved.
                return m_Engine.FormatString(installFolder);
            }
            // Writes the raw value; expansion happens only when the value is read back.
            set { m_Engine.StringVariables[BurnBundleInstallDirectoryVariable] = value; }
        }

        public bool DeauthenticateLicense
        {
            get
            {
                // A value from the setter or an earlier successful parse takes precedence over the
                // engine variable.
                if (m_DeauthenticateLicense.HasValue)
                {
                    return m_DeauthenticateLicense.Value;
                }

                if (!m_Engine.StringVariables.Contains(DeauthenticateLicenseVariable))
                {
                    return true;
                }

                // For example, "False" parses to false and is cached, whereas "no" fails TryParse
                // and yields true. In that case nothing is cached, so the engine is read again
                // next time.
                var deauthenticateLicenseString = m_Engine.StringVariables[DeauthenticateLicenseVariable];
                if (!string.IsNullOrEmpty(deauthenticateLicenseString) &&
                    bool.TryParse(deauthenticateLicenseString, out var result))
                {
                    m_DeauthenticateLicense = result;

                    return result;
                }

                return true;
            }
            // Only the cache changes; the engine variable keeps its previous content.
            set { m_DeauthenticateLicense = value; }
        }

        public string LicenseKey
        {
            get
            {
                // An empty cache counts as unset. An empty engine value is therefore re-read on
                // every get, and setting an empty key falls back to the engine value.
                if (!string.IsNullOrEmpty(m_LicenseKey))
                {
                    return m_LicenseKey;
                }

                if (!m_Engine.StringVariables.Contains(LicenseKeyVariable))
                {
                    // A missing variable yields an empty string, not null, and nothing is cached.
                    return string.Empty;
                }

                m_LicenseKey = m_Engine.StringVariables[LicenseKeyVariable];

                return m_LicenseKey;
            }
            set { m_LicenseKey = value; }
        }

        public Version Version
        {
            get
            {
                if (m_Version == null)
                {
                    // Read once; later gets return the cached Version.
                    m_Version = m_Engine.VersionVariables[BurnBundleVersionVariable];
                }

                return m_Version;
            }
        }
    }
}
