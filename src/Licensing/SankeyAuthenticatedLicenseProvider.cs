/*
 * Stores and reads the authenticated license as an XML file under the common application-data
 * folder. It extends the licensing library's provider with its own element layout, which also
 * keeps the server product info and a maximum authentication count. Reading tries the current
 * license path first and then a folder under an older vendor name, so licenses written there are
 * still found. Reads and uninstalls run through a wrapper that temporarily turns off the library's
 * own IO exception handling, so failures surface as exceptions and are logged here. That wrapper
 * saves and restores the static LicenseUtilities.HandleIOExceptions flag around each call, and
 * this flag is state shared with the library.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Infralution.Licensing.Forms;

namespace Vellalia.eSankey.Installer.Bootstrap.Licensing
{
    internal class SankeyAuthenticatedLicenseProvider : AuthenticatedLicenseProvider, ILicenseProvider
    {
        private const string LicenseFilename = "e!Sankey.lic";

        /// <summary>
        /// Parameter block passed to the base provider together with LicensePath; it holds the
        /// product name, key values and authentication service address the library uses when
        /// checking keys.
        /// </summary>
        private const string LicenseParameter =
            "<AuthenticatedLicenseParameters><EncryptedLicenseParameters><ProductName>e!Sankey 5 (Authenticated License)</ProductName><RSAKeyValue><Modulus>LICENSE_RSA_MODULUS_PLACEHOLDER</Modulus><Exponent>AQAB</Exponent></RSAKeyValue><DesignSignature>DESIGN_SIGNATURE_PLACEHOLDER</DesignSignature><RuntimeSignature>RUNTIME_SIGNATURE_PLACEHOLDER</RuntimeSignature><KeyStrength>24</KeyStrength><ShortSerialNo>False</ShortSerialNo></EncryptedLicenseParameters><AuthenticationServerURL>https://activation.licensing.example/AuthenticationService.asmx</AuthenticationServerURL><ServerRSAKeyValue><Modulus>SERVER_RSA_MODULUS_PLACEHOLDER</Modulus><Exponent>AQAB</Exponent></ServerRSAKeyValue></AuthenticatedLicenseParameters>";

        /// <summary>
        ///     For proper backwards compatibility, do not change the license folder!!!
        ///     The license needs to be found for all versions of e!Sankey.
        /// </summary>
        private static readonly string LicenseFolder = Path.Combine(Path.Combine(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso-software"), "e!Sankey"),
            "5");

        /// <summary>
        /// Primary location: it is the path given to the base constructor and the first path
        /// TryGetLicenseFile checks.
        /// </summary>
        private static readonly string LicensePath = Path.Combine(LicenseFolder, LicenseFilename);

        /// <summary>
        /// Fallback folder with the same product and version subfolders under a different vendor
        /// folder; this class only checks it when reading and never passes it to the base provider.
        /// </summary>
        private static readonly string LicenseFolderOldA = Path.Combine(Path.Combine(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fabrikam Ltd"), "e!Sankey"), "5");

        private static readonly string LicensePathOldA = Path.Combine(LicenseFolderOldA, LicenseFilename);
        private readonly IBootstrapperEngine m_Engine;
        private readonly ILogging m_Logger;

        public SankeyAuthenticatedLicenseProvider(IBootstrapperEngine engine, ILogging logger)
            : base(LicenseParameter, LicensePath)
        {
            m_Engine = engine ?? throw new ArgumentNullException(nameof(engine));
            m_Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// The current path wins when both files exist; when neither exists, the out value is an
        /// empty string and the result is false.
        /// </summary>
        private bool TryGetLicenseFile(out string filename)
        {
            filename = LicensePath;
            if (File.Exists(filename)) return true;

            filename = LicensePathOldA;
            if (File.Exists(filename)) return true;

            filename = string.Empty;
            return false;
        }

        public bool TryReadLicense(out AuthenticatedLicense license)
        {
            if (!TryGetLicenseFile(out var filename))
            {
                license = null;
                return false;
            }

            // With the library's IO handling off, a read or parse error is thrown, logged by the
            // error action and turned into null, so a broken file counts as no license.
            license = WithoutInfralutionIOExceptionHandling(() => { return ReadLicense(filename); },
                exc => { m_Logger.Error("Failed to read license.", exc); });

            return license != null;
        }

        public void UninstallSankeyLicense()
        {
            // Uninstall failures are logged here instead of reaching the caller.
            WithoutInfralutionIOExceptionHandling(() =>
                {
                    LicenseUtilities.HandleIOExceptions = false;
                    UninstallLicense();
                },
                exc =>
                {
                    m_Logger.Error("Failed to uninstall deauthenticated license.", exc);
                });
        }

        /// <summary>
        /// Returns the engine's version variable as text, used by the base provider as application
        /// data.
        /// </summary>
        public override string GetApplicationData()
        {
            return m_Engine.Variables.Version.ToString();
        }

        /// <summary>
        ///     Reads the license from the XmlTextReader
        /// </summary>
        /// <param name="reader">XmlTextReader to read the license from</param>
        public override AuthenticatedLicense ReadLicense(XmlTextReader reader)
        {
            // Each field starts at its missing-element value, null or 0 for MaxAuthentications, so
            // a file without an element still yields a license with that field unset.
            string productName = null;
            string licenseKey = null;
            string computerId = null;
            string authenticationData = null;
            string applicationData = null;
            DateTime? firstAuthenticationDate = null;
            DateTime? expiryDate = null;
            string signature = null;
            string productInfoFromServer = null;
            var maxAuthentications = 0;
            DateTime? lastAuthenticationDate = null;
            int? authenticationCount = null;

            try
            {
                // Child elements may come in any order; unknown ones are skipped so files with
                // extra elements still load.
                reader.ReadStartElement("AuthenticatedLicense");
                while (reader.IsStartElement())
                    switch (reader.Name)
                    {
                        case "ProductName":
                            productName = reader.ReadElementString();
                            break;
                        case "EncryptedLicenseKey":
                            licenseKey = reader.ReadElementString();
                            break;
                        case "ComputerID":
                            computerId = reader.ReadElementString();
                            break;
                        case "AuthenticationData":
                            authenticationData = ReadTextData(reader);
                            break;
                        case "ApplicationData":
                            applicationData = ReadTextData(reader);
                            break;
                        case "FirstAuthenticationDate":
                            // WriteLicense stores dates in the "u" format with a trailing Z, which
                            // DateTime.Parse turns into local time; ToUniversalTime converts the
                            // value back to UTC.
                            firstAuthenticationDate = DateTime.Parse(reader.ReadElementString()).ToUniversalTime();
                            break;
                        case "ExpiryDate":
                            expiryDate = DateTime.Parse(reader.ReadElementString()).ToUniversalTime();
                            break;
                        case "Signature":
                            signature = reader.ReadElementString();
                            break;
                        case "ProductInfoFromServer":
                            productInfoFromServer = reader.ReadElementString();
                            break;
                        case "MaxAuthentications":
                        {
                            var element = reader.ReadElementString();
                            // An empty element leaves MaxAuthentications at 0, while an empty
                            // AuthenticationCount below stays null, so an absent count stays
                            // distinct from zero.
                            if (string.IsNullOrEmpty(element) == false) maxAuthentications = int.Parse(element);
                            break;
                        }
                        case "AuthenticationCount":
                        {
                            var element = reader.ReadElementString();
                            if (string.IsNullOrEmpty(element) == false) authenticationCount = int.Parse(element);

                            break;
                        }
                        case "LastAuthenticationDate":
                            lastAuthenticationDate = DateTime.Parse(reader.ReadElementString()).ToUniversalTime();
                            break;

                        default:
                            reader.Skip();
                            break;
                    }

                reader.ReadEndElement();
            }
            catch (Exception e)
            {
                // Inside the wrappers the flag is false, so the exception reaches their error
                // action; otherwise the library's error dialog is shown and the partly filled
                // license below is still returned.
                if (LicenseUtilities.HandleIOExceptions == false) throw;
                var msg = string.Format(LicenseResources.ReadXmlErrorMsg, e.Message);
                ShowError(LicenseResources.ReadErrorTitle, msg);
            }

            return new SankeyAuthenticatedLicense(productName, licenseKey, computerId, authenticationData,
                applicationData,
                firstAuthenticationDate,
                expiryDate, signature, productInfoFromServer,
                maxAuthentications,
                lastAuthenticationDate, authenticationCount);
        }

        public override void WriteLicense(XmlTextWriter writer, AuthenticatedLicense license)
        {
            // Only the extended license type gets this layout; any other AuthenticatedLicense is
            // written by the base provider.
            if (license is SankeyAuthenticatedLicense sankeyLicense)
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("AuthenticatedLicense");
                writer.WriteElementString("ProductName", sankeyLicense.ProductName);
                writer.WriteElementString("EncryptedLicenseKey", sankeyLicense.LicenseKey);
                writer.WriteElementString("ComputerID", sankeyLicense.ComputerID);
                // Optional values are written only when present, matching ReadLicense, which
                // leaves missing ones null.
                if (sankeyLicense.AuthenticationData != null)
                    WriteTextData(writer, "AuthenticationData", sankeyLicense.AuthenticationData);
                if (license.AuthenticationCount.HasValue)
                    WriteTextData(writer, "AuthenticationCount", license.AuthenticationCount.Value.ToString());
                if (sankeyLicense.ApplicationData != null)
                    WriteTextData(writer, "ApplicationData", sankeyLicense.ApplicationData);
                if (sankeyLicense.FirstAuthenticationDate.HasValue)
                    writer.WriteElementString("FirstAuthenticationDate",
                        sankeyLicense.FirstAuthenticationDate.Value.ToString("u"));
                if (license.LastAuthenticationDate.HasValue)
                    writer.WriteElementString("LastAuthenticationDate", license.LastAuthenticationDate.Value.ToString("u"));
                if (sankeyLicense.ExpiryDate.HasValue)
                    writer.WriteElementString("ExpiryDate", sankeyLicense.ExpiryDate.Value.ToString("u"));

                if (sankeyLicense.Signature != null)
                    writer.WriteElementString("Signature", sankeyLicense.Signature);
                // MaxAuthentications and ProductInfoFromServer are written even when zero or null,
                // unlike the optional elements above; invariant culture keeps the number in plain
                // digits for int.Parse in ReadLicense.
                writer.WriteElementString("MaxAuthentications",
                    sankeyLicense.MaxAuthentications.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("ProductInfoFromServer", sankeyLicense.ProductInfoFromServer);
                writer.WriteEndElement();
            }
            else
            {
                base.WriteLicense(writer, license);
            }
        }

        /// <summary>
        /// Runs the action with HandleIOExceptions set to false so the library throws instead of
        /// handling IO errors itself. Any exception goes to errorAction instead of being rethrown,
        /// and the earlier flag value is restored in finally even when the action fails.
        /// </summary>
        private void WithoutInfralutionIOExceptionHandling(Action action, Action<Exception> errorAction)
        {
            var currentHandling = LicenseUtilities.HandleIOExceptions;
            try
            {
                LicenseUtilities.HandleIOExceptions = false;
                action.Invoke();
            }
            catch (Exception exc)
            {
                errorAction.Invoke(exc);
            }
            finally
            {
                LicenseUtilities.HandleIOExceptions = currentHandling;
            }
        }

        /// <summary>
        /// Same as the void overload but returns the action's result, or null when it threw; the
        /// class constraint is what allows null to stand for failure.
        /// </summary>
        private T WithoutInfralutionIOExceptionHandling<T>(Func<T> action, Action<Exception> errorAction)
            where T : class
        {
            var currentHandling = LicenseUtilities.HandleIOExceptions;
            try
            {
                LicenseUtilities.HandleIOExceptions = false;
                return action.Invoke();
            }
            catch (Exception exc)
            {
                errorAction.Invoke(exc);
                return null;
            }
            finally
            {
                LicenseUtilities.HandleIOExceptions = currentHandling;
            }
        }
    }
}
