/*
 * Parses bundle metadata once, at construction, via MetadataReader, and answers display-name
 * lookups from the parsed data. An unknown id is logged as an error and yields an empty string.
 */
using System;
using System.Linq;
using Vellalia.eSankey.Installer.Bootstrap.Helper;

namespace Vellalia.eSankey.Installer.Bootstrap.Services
{
    internal class MetadataService : IMetadataService
    {
        private readonly ILogging m_Logger;
        private readonly BootstrapperApplicationData m_Data;

        public MetadataService(ILogging logger, IMetadataResolver metadataResolver)
        {
            if (metadataResolver == null)
            {
                throw new ArgumentNullException(nameof(metadataResolver));
            }

            // logger is not null-checked; it is used only when a lookup fails.
            m_Logger = logger;
            m_Data = ReadBootstrapperApplicationData(metadataResolver);
        }


        public string GetPackageNameById(string packageId)
        {
            // Ids are compared with ordinal, case-sensitive equality, and the first matching
            // package wins.
            var package = m_Data.Packages.FirstOrDefault(x=>x.Id == packageId);
            if (package != null)
            {
                return package.DisplayName;
            }

            m_Logger.Error($"Unable to get display name for package id '{packageId}'.");

            return string.Empty;
        }

        private BootstrapperApplicationData ReadBootstrapperApplicationData(IMetadataResolver metadataResolver)
        {
            var reader = new MetadataReader();
            return reader.Read(metadataResolver.GetMetadata());
        }
    }
}
