/*
 * Looks up a package's display name from bundle metadata by package id.
 */
namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    public interface IMetadataService
    {
        string GetPackageNameById(string packageId);
    }
}
