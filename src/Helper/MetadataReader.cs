using System.Linq;
using System.Xml.Linq;

namespace Vellalia.eSankey.Installer.Bootstrap.Helper
{
    /// <summary>
    /// Parses BootstrapperApplicationData.xml: one WixPackageProperties element per package, with
    /// the package id in its Package attribute.
    /// </summary>
    internal class MetadataReader
    {
        private static readonly XNamespace DataNamespace =
            "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        public BootstrapperApplicationData Read(string xml)
        {
            var packages = XDocument.Parse(xml).Root
                .Elements(DataNamespace + "WixPackageProperties")
                .Select(x => new PackageInfo((string)x.Attribute("Package"), (string)x.Attribute("DisplayName")))
                .ToList();

            return new BootstrapperApplicationData(packages);
        }
    }
}
