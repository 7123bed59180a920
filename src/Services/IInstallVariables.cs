/*
 * Typed access to bundle variables: install folder, license key, deauthentication flag and bundle
 * version.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    public interface IInstallVariables
    {
        string InstallDirectory { get; set; }

        bool DeauthenticateLicense { get; set; }

        string LicenseKey { get; set; }

        Version Version { get; }
    }
}
