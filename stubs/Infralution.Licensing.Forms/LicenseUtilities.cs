// Stand-in for the licensing library's settings, texts and exceptions (see README.md).
using System;

namespace Infralution.Licensing.Forms
{
    public static class LicenseUtilities
    {
        /// <summary>
        /// While true, the provider shows failed licence file access as an error instead of
        /// throwing.
        /// </summary>
        public static bool HandleIOExceptions { get; set; } = true;
    }

    public static class LicenseResources
    {
        public const string ReadErrorTitle = "Licence Read Error";

        public const string ReadXmlErrorMsg = "The licence file could not be read: {0}";
    }

    public class AuthenticationsExceededException : Exception
    {
    }

    public class DeauthenticationsExceededException : Exception
    {
    }

    public class LicenseExpiredException : Exception
    {
    }
}
