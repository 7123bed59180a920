/*
 * Test doubles for the licensing code. RecordingLogger keeps only error messages. ServerLicense
 * builds a licence with a chosen status, as the server would return it. FakeLicenseProvider
 * records each call in order, while tests choose what reading, activation and release do.
 */
using System;
using System.Collections.Generic;
using Infralution.Licensing.Forms;
using Vellalia.eSankey.Installer.Bootstrap.Licensing;
using Vellalia.eSankey.Installer.Bootstrap.Services;

namespace Vellalia.eSankey.Installer.Bootstrap.Tests
{
    internal class RecordingLogger : ILogging
    {
        public readonly List<string> Errors = new List<string>();

        public void Info(string message)
        {
        }

        public void Verbose(string message)
        {
        }

        public void Error(string message, Exception exc = null)
        {
            // An exception's message follows after a space, so "Failed" with an exception message
            // "Denied" is recorded as "Failed Denied".
            Errors.Add(message + (exc == null ? "" : " " + exc.Message));
        }
    }

    /// <summary>
    /// A licence as the server would answer it.
    /// </summary>
    internal class ServerLicense : AuthenticatedLicense
    {
        /// <summary>
        /// Status and AuthenticationData have protected setters, so only a subclass like this one
        /// can set them. Product, key and computer are fixed, and the application data is null.
        /// </summary>
        public ServerLicense(AuthenticatedLicenseStatus status, string authenticationData = "data")
            : base("Product", "ABCD-1234", "computer", null)
        {
            Status = status;
            AuthenticationData = authenticationData;
        }
    }

    internal class FakeLicenseProvider : ILicenseProvider
    {
        public readonly List<string> Calls = new List<string>();
        public AuthenticatedLicense InstalledLicense;
        /// <summary>
        /// Activation returns null unless a test assigns a different function.
        /// </summary>
        public Func<string, AuthenticatedLicense> Authenticate = key => null;
        public Action<AuthenticatedLicense> Deauthenticate = license => { };

        /// <summary>
        /// InstallLicense does not set InstalledLicense, so a test assigns it to stand for a
        /// licence already on disk.
        /// </summary>
        public bool TryReadLicense(out AuthenticatedLicense license)
        {
            license = InstalledLicense;
            return license != null;
        }

        public AuthenticatedLicense AuthenticateKey(string authenticationKey)
        {
            Calls.Add("AuthenticateKey " + authenticationKey);
            return Authenticate(authenticationKey);
        }

        public void InstallLicense(AuthenticatedLicense license)
        {
            // The licence passed in is ignored; only the call is recorded.
            Calls.Add("InstallLicense");
        }

        public void DeauthenticateLicense(AuthenticatedLicense license)
        {
            // The call is recorded before the delegate runs, so a Deauthenticate that throws to
            // stand for a refusal still shows up in Calls.
            Calls.Add("DeauthenticateLicense");
            Deauthenticate(license);
        }

        public void UninstallSankeyLicense()
        {
            Calls.Add("UninstallSankeyLicense");
        }
    }
}
