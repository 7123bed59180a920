/*
 * Get-only holders filled by MetadataReader: the data object keeps the package list it is handed,
 * without copying it, and each PackageInfo keeps an id and a display name, either null when its
 * XML attribute is absent.
 */
using System.Collections.Generic;

namespace Vellalia.eSankey.Installer.Bootstrap.Helper
{
    /// <summary>
    /// The parts of BootstrapperApplicationData.xml that the setup reads.
    /// </summary>
    public class BootstrapperApplicationData
    {
        public BootstrapperApplicationData(IList<PackageInfo> packages)
        {
            Packages = packages;
        }

        public IList<PackageInfo> Packages { get; }
    }

    public class PackageInfo
    {
        public PackageInfo(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id { get; }

        public string DisplayName { get; }
    }
}
