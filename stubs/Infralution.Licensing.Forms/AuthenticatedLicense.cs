// Stand-in for the licensing library's licence (see README.md): holds the values of a licence
// file. No licence server has confirmed a licence that this stand-in builds.
using System;

namespace Infralution.Licensing.Forms
{
    public enum AuthenticatedLicenseStatus
    {
        Valid,
        Expired,
        Deauthenticated,
        InvalidComputerID,
        InvalidProduct,
        InvalidSignature,
        AuthenticationFailed,
        InvalidServer
    }

    public class AuthenticatedLicense
    {
        public AuthenticatedLicense(string productName, string licenseKey, string computerId, string applicationData)
        {
            ProductName = productName;
            LicenseKey = licenseKey;
            ComputerID = computerId;
            ApplicationData = applicationData;
            Status = AuthenticatedLicenseStatus.AuthenticationFailed;
        }

        public string ProductName { get; }

        public string LicenseKey { get; }

        public string ComputerID { get; }

        public string ApplicationData { get; }

        public string AuthenticationData { get; protected set; }

        public DateTime? FirstAuthenticationDate { get; protected set; }

        public DateTime? LastAuthenticationDate { get; protected set; }

        public DateTime? ExpiryDate { get; protected set; }

        public int? AuthenticationCount { get; protected set; }

        public string Signature { get; protected set; }

        public AuthenticatedLicenseStatus Status { get; protected set; }
    }
}
