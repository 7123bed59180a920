/*
 * Authenticated license record that adds the server's product info text and a maximum
 * authentication count to the base license. Product name, encrypted key, computer ID and
 * application data go to the base constructor. The remaining values are assigned to inherited
 * properties, so one constructor call fills every field the provider reads from the file.
 */
using System;
using Infralution.Licensing.Forms;

namespace Vellalia.eSankey.Installer.Bootstrap.Licensing
{
    public class SankeyAuthenticatedLicense : AuthenticatedLicense
    {
        public SankeyAuthenticatedLicense(string productName, string encryptedLicenseKey, string computerId,
            string authenticationData, string applicationData, DateTime? firstAuthenticationDate,
            DateTime? expiryDate, string signature, string productInfoFromServer,
            int maxAuthentications, DateTime? lastAuthenticationDate, int? authenticationCount) : base(productName,
            encryptedLicenseKey, computerId, applicationData)
        {
            AuthenticationData = authenticationData;
            FirstAuthenticationDate = firstAuthenticationDate;
            ExpiryDate = expiryDate;
            Signature = signature;
            ProductInfoFromServer = productInfoFromServer;
            MaxAuthentications = maxAuthentications;
            LastAuthenticationDate = lastAuthenticationDate;
            AuthenticationCount = authenticationCount;
        }

        public string ProductInfoFromServer { get; }

        public int MaxAuthentications { get; }
    }
}
