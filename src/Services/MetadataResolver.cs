using System.IO;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    /// <summary>
    /// Reads BootstrapperApplicationData.xml, which Burn lays beside the bootstrapper application's
    /// assembly.
    /// </summary>
    internal class MetadataResolver : IMetadataResolver
    {
        private const string MetadataFilename = "BootstrapperApplicationData.xml";

        public string GetMetadata()
        {
            var folder = Path.GetDirectoryName(typeof(MetadataResolver).Assembly.Location);
            return File.ReadAllText(Path.Combine(folder, MetadataFilename));
        }
    }
}
