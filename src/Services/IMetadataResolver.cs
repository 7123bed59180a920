namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    /// <summary>
    /// Supplies the bootstrapper application data that Burn lays out for the setup.
    /// </summary>
    public interface IMetadataResolver
    {
        /// <summary>
        /// Returns the XML text of BootstrapperApplicationData.xml.
        /// </summary>
        string GetMetadata();
    }
}
