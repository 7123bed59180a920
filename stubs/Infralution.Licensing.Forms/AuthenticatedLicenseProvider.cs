// Stand-in for the licensing library's licence provider (see README.md). Reading, installing and
// removing the licence file are real. The licence server is not rebuilt: activation and
// deactivation are always refused.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Infralution.Licensing.Forms
{
    public class AuthenticatedLicenseProvider
    {
        private const string ServerRefusedMessage = "The licence server refused the request.";
        private const string WriteErrorTitle = "Licence Write Error";

        private readonly string m_LicenseFile;

        /// <summary>
        /// The parameters name the licence server, which this stand-in does not ask.
        /// </summary>
        public AuthenticatedLicenseProvider(string parameters, string licenseFile)
        {
            m_LicenseFile = licenseFile;
        }

        public AuthenticatedLicense AuthenticateKey(string authenticationKey)
        {
            throw new WebException(ServerRefusedMessage);
        }

        public void DeauthenticateLicense(AuthenticatedLicense license)
        {
            throw new WebException(ServerRefusedMessage);
        }

        public virtual string GetApplicationData()
        {
            return null;
        }

        /// <summary>
        /// Returns null when the file cannot be read and IO exceptions are handled.
        /// </summary>
        public AuthenticatedLicense ReadLicense(string licenseFile)
        {
            AuthenticatedLicense license = null;
            HandleIOException(LicenseResources.ReadErrorTitle, () =>
            {
                using (var reader = new XmlTextReader(licenseFile))
                {
                    license = ReadLicense(reader);
                }
            });
            return license;
        }

        public virtual AuthenticatedLicense ReadLicense(XmlTextReader reader)
        {
            reader.ReadStartElement("AuthenticatedLicense");
            var productName = reader.ReadElementString("ProductName");
            var licenseKey = reader.ReadElementString("LicenseKey");
            var computerId = reader.ReadElementString("ComputerID");
            var applicationData = ReadTextData(reader);
            reader.ReadEndElement();
            return new AuthenticatedLicense(productName, licenseKey, computerId, applicationData);
        }

        public virtual void WriteLicense(XmlTextWriter writer, AuthenticatedLicense license)
        {
            writer.WriteStartElement("AuthenticatedLicense");
            writer.WriteElementString("ProductName", license.ProductName);
            writer.WriteElementString("LicenseKey", license.LicenseKey);
            writer.WriteElementString("ComputerID", license.ComputerID);
            WriteTextData(writer, "ApplicationData", license.ApplicationData);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the licence to the file given to the constructor, creating its folder.
        /// </summary>
        public void InstallLicense(AuthenticatedLicense license)
        {
            HandleIOException(WriteErrorTitle, () =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_LicenseFile));
                using (var writer = new XmlTextWriter(m_LicenseFile, Encoding.UTF8))
                {
                    WriteLicense(writer, license);
                }
            });
        }

        public void UninstallLicense()
        {
            HandleIOException(WriteErrorTitle, () => File.Delete(m_LicenseFile));
        }

        protected string ReadTextData(XmlTextReader reader)
        {
            return reader.ReadElementString();
        }

        protected void WriteTextData(XmlTextWriter writer, string elementName, string data)
        {
            writer.WriteElementString(elementName, data);
        }

        protected void ShowError(string title, string message)
        {
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows a failed file access as an error while LicenseUtilities.HandleIOExceptions is on;
        /// otherwise the exception reaches the caller.
        /// </summary>
        private void HandleIOException(string title, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (LicenseUtilities.HandleIOExceptions &&
                                      (e is IOException || e is UnauthorizedAccessException || e is XmlException))
            {
                ShowError(title, e.Message);
            }
        }
    }
}
