/*
 * Tests for LicenseService that run it against a fake license provider and a recording logger.
 * Each test swaps in delegates or an installed license, calls Authenticate, Exists or
 * Deauthenticate, and then checks three things: the result status, the provider calls the fake
 * recorded and the errors that were logged. The tests show that a key is trimmed before it is sent
 * and that a blank key is never sent. They also show that a license is installed only on a valid
 * response that carries authentication data. A license is uninstalled only after the server
 * releases it.
 */
using System;
using System.IO;
using Infralution.Licensing.Forms;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Xunit;

namespace Vellalia.eSankey.Installer.Bootstrap.Tests
{
    public class LicenseServiceTests
    {
        /// <summary>
        /// Errors collects each logged error text, so tests can check both how many errors there
        /// were and their exact wording.
        /// </summary>
        private readonly RecordingLogger m_Logger = new RecordingLogger();
        /// <summary>
        /// The fake records the name of each operation in Calls. Tests replace its Authenticate and
        /// Deauthenticate delegates, or set InstalledLicense, to choose what the service sees.
        /// </summary>
        private readonly FakeLicenseProvider m_Provider = new FakeLicenseProvider();
        private readonly LicenseService m_Service;

        public LicenseServiceTests()
        {
            // xUnit builds a new instance of the class for each test, so every test starts with an
            // empty Calls list, an empty Errors list and the fake's default delegates.
            m_Service = new LicenseService(m_Logger, m_Provider);
        }

        [Fact]
        public void ActivationIsRefusedByTheLicenceServerStandIn()
        {
            // This sends the key through a real AuthenticatedLicenseProvider built from minimal
            // parameters. The service turns that outcome into UnknownError with a message.
            m_Provider.Authenticate = key => new AuthenticatedLicenseProvider("<parameters />", "e!Sankey.lic").AuthenticateKey(key);

            // The spaces are there on purpose: the recorded call below shows that the key reaches
            // the provider trimmed.
            var result = m_Service.Authenticate(" ABCD-1234 ");

            Assert.Equal(AuthenticateLicenseResultStatus.UnknownError, result.Status);
            Assert.NotNull(result.Message);
            Assert.Equal(new[] { "AuthenticateKey ABCD-1234" }, m_Provider.Calls);
            // The logged error is the fixed prefix followed by the same message the result
            // carries.
            Assert.Equal(new[] { "Authenticate license failed. " + result.Message }, m_Logger.Errors);
        }

        [Fact]
        public void ABlankKeyIsNotSentToTheServer()
        {
            // A key that is only whitespace is refused before the provider is used, so Calls stays
            // empty.
            var result = m_Service.Authenticate("  ");

            Assert.Equal(AuthenticateLicenseResultStatus.InvalidKey, result.Status);
            Assert.Equal(Resources.MessageNoKey, result.Message);
            Assert.Empty(m_Provider.Calls);
        }

        [Fact]
        public void ARejectedKeyIsAnInvalidKey()
        {
            // With the fake's default Authenticate delegate, the key comes back as InvalidKey with
            // the invalid-key message.
            var result = m_Service.Authenticate("ABCD-1234");

            Assert.Equal(AuthenticateLicenseResultStatus.InvalidKey, result.Status);
            Assert.Equal(Resources.MessageInvalidKey, result.Message);
        }

        [Fact]
        public void AValidLicenceIsInstalledOnlyWithAuthenticationData()
        {
            // The single-argument ServerLicense counts as carrying authentication data, so the
            // service installs it.
            m_Provider.Authenticate = key => new ServerLicense(AuthenticatedLicenseStatus.Valid);
            Assert.Equal(AuthenticateLicenseResultStatus.Success, m_Service.Authenticate("ABCD-1234").Status);
            Assert.Contains("InstallLicense", m_Provider.Calls);

            m_Provider.Calls.Clear();
            // The same status with null authentication data is treated as a bad server response.
            // Nothing is installed, and no error is logged for this case.
            m_Provider.Authenticate = key => new ServerLicense(AuthenticatedLicenseStatus.Valid, null);
            Assert.Equal(AuthenticateLicenseResultStatus.InvalidServerResponse, m_Service.Authenticate("ABCD-1234").Status);
            Assert.DoesNotContain("InstallLicense", m_Provider.Calls);
            Assert.Empty(m_Logger.Errors);
        }

        [Theory]
        [InlineData(AuthenticatedLicenseStatus.Expired, AuthenticateLicenseResultStatus.LicenseExpired)]
        [InlineData(AuthenticatedLicenseStatus.InvalidSignature, AuthenticateLicenseResultStatus.InvalidKey)]
        [InlineData(AuthenticatedLicenseStatus.InvalidServer, AuthenticateLicenseResultStatus.AuthenticationFailed)]
        [InlineData((AuthenticatedLicenseStatus)99, AuthenticateLicenseResultStatus.UnknownError)]
        public void EachGroupOfServerStatusesHasItsResultAndIsLogged(AuthenticatedLicenseStatus status,
            AuthenticateLicenseResultStatus expected)
        {
            // Each row maps one server status to a result status. The cast value 99 exercises the
            // fallback to UnknownError. None of these rows installs a license, and each one logs
            // exactly one error.
            m_Provider.Authenticate = key => new ServerLicense(status);

            Assert.Equal(expected, m_Service.Authenticate("ABCD-1234").Status);
            Assert.DoesNotContain("InstallLicense", m_Provider.Calls);
            Assert.Single(m_Logger.Errors);
        }

        [Fact]
        public void ExceptionsOfTheLicensingLibraryHaveTheirOwnResults()
        {
            // Exceptions thrown by the licensing library are caught and mapped to their own result
            // statuses, and each one is logged, which gives two errors here.
            m_Provider.Authenticate = key => throw new AuthenticationsExceededException();
            Assert.Equal(AuthenticateLicenseResultStatus.AuthenticationsExceeded, m_Service.Authenticate("ABCD-1234").Status);

            m_Provider.Authenticate = key => throw new LicenseExpiredException();
            Assert.Equal(AuthenticateLicenseResultStatus.LicenseExpired, m_Service.Authenticate("ABCD-1234").Status);

            Assert.Equal(2, m_Logger.Errors.Count);
        }

        [Fact]
        public void AFailedReadCountsAsNoLicence()
        {
            // This uses a separate service, because the read failure has to come from the provider
            // passed to the constructor.
            var failing = new LicenseService(m_Logger, new FailingReadProvider());

            // A read that throws is caught: Exists returns false instead of letting the
            // IOException escape, and logs one error.
            Assert.False(failing.Exists());
            Assert.Single(m_Logger.Errors);
        }

        [Fact]
        public void DeauthenticationRemovesTheLicenceOnlyAfterTheServerReleasedIt()
        {
            // With no installed license, Deauthenticate does nothing at all, not even a server
            // call.
            m_Service.Deauthenticate();
            Assert.Empty(m_Provider.Calls);

            m_Provider.InstalledLicense = new ServerLicense(AuthenticatedLicenseStatus.Valid);
            m_Service.Deauthenticate();
            // The order matters: the server release comes first, and the local uninstall follows
            // only after it succeeds.
            Assert.Equal(new[] { "DeauthenticateLicense", "UninstallSankeyLicense" }, m_Provider.Calls);

            m_Provider.Calls.Clear();
            // A thrown DeauthenticationsExceededException stops the uninstall step and is logged.
            m_Provider.Deauthenticate = license => throw new DeauthenticationsExceededException();
            m_Service.Deauthenticate();
            // A real provider with minimal parameters does not release the license either, so
            // again there is no uninstall, only a logged error.
            m_Provider.Deauthenticate = license => new AuthenticatedLicenseProvider("<parameters />", "e!Sankey.lic").DeauthenticateLicense(license);
            m_Service.Deauthenticate();

            Assert.Equal(new[] { "DeauthenticateLicense", "DeauthenticateLicense" }, m_Provider.Calls);
            Assert.Equal(2, m_Logger.Errors.Count);
        }

        /// <summary>
        /// Re-implementing ILicenseProvider lets the explicit TryReadLicense take over calls made
        /// through the interface, while every other member stays the fake's.
        /// </summary>
        private class FailingReadProvider : FakeLicenseProvider, ILicenseProvider
        {
            bool ILicenseProvider.TryReadLicense(out AuthenticatedLicense license)
            {
                throw new IOException("locked");
            }
        }
    }
}
