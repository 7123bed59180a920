/*
 * Writes a bootstrapper application data XML file next to the MetadataResolver assembly, then
 * checks how MetadataService looks up a package display name. A known package id gives the
 * DisplayName of its WixPackageProperties entry. An unknown id gives an empty string and one
 * logged error.
 */
using System.IO;
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Xunit;

namespace Vellalia.eSankey.Installer.Bootstrap.Tests
{
    public class MetadataServiceTests
    {
        [Fact]
        public void PackageNamesComeFromTheBootstrapperApplicationDataBesideTheAssembly()
        {
            var folder = Path.GetDirectoryName(typeof(MetadataResolver).Assembly.Location);
            // The file goes into the test output folder and replaces any existing file there,
            // because the resolver reads it from beside its own assembly.
            File.WriteAllText(Path.Combine(folder, "BootstrapperApplicationData.xml"),
                @"<?xml version=""1.0"" encoding=""utf-16""?>
<BootstrapperApplicationData xmlns=""http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData"">
  <WixBundleProperties DisplayName=""Setup"" Id=""{00000000-0000-0000-0000-000000000000}"" />
  <WixPackageProperties Package=""NetFx48"" DisplayName=""Microsoft .NET Framework 4.8"" Vital=""yes"" />
  <WixPackageProperties Package=""MainMsi"" DisplayName=""Main program"" Vital=""yes"" />
</BootstrapperApplicationData>");
            var logger = new RecordingLogger();
            var service = new MetadataService(logger, new MetadataResolver());

            Assert.Equal("Main program", service.GetPackageNameById("MainMsi"));
            Assert.Empty(logger.Errors);

            // An unknown id does not throw; it returns an empty string and logs the id in the
            // error text.
            Assert.Equal(string.Empty, service.GetPackageNameById("Unknown"));
            Assert.Equal(new[] { "Unable to get display name for package id 'Unknown'." }, logger.Errors);
        }
    }
}
