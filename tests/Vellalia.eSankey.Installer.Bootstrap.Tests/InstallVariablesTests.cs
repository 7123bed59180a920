/*
 * Checks how InstallVariables reads, caches and writes Burn variables through a real Engine that
 * wraps FakeBurnEngine, whose dictionary the tests change between reads.
 */
using Vellalia.eSankey.Installer.Bootstrap.Services;
using Xunit;

namespace Vellalia.eSankey.Installer.Bootstrap.Tests
{
    public class InstallVariablesTests
    {
        private readonly FakeBurnEngine m_Burn = new FakeBurnEngine();
        private readonly InstallVariables m_Variables;

        public InstallVariablesTests()
        {
            m_Variables = new InstallVariables(FakeBurnEngine.CreateEngine(m_Burn));
        }

        [Fact]
        public void InstallDirectoryIsFormattedThroughTheEngineAndNullWhenUndefined()
        {
            Assert.Null(m_Variables.InstallDirectory);

            m_Burn.StringVariables["ProgramFilesFolder"] = @"C:\Program Files\";
            // The value is set in Burn's bracket syntax; the getter is expected to return it
            // formatted.
            m_Variables.InstallDirectory = @"[ProgramFilesFolder]Vellalia";

            Assert.Equal(@"C:\Program Files\Vellalia", m_Variables.InstallDirectory);
            // Only the raw text is stored, under the name InstallFolder, so formatting happens on
            // each read.
            Assert.Equal(@"[ProgramFilesFolder]Vellalia", m_Burn.StringVariables["InstallFolder"]);
        }

        [Fact]
        public void DeauthenticateLicenseDefaultsToTrueAndCachesOnlyAParsedValue()
        {
            // An undefined variable reads as true.
            Assert.True(m_Variables.DeauthenticateLicense);

            // "yes" does not parse as a bool, so the default true comes back and nothing is
            // cached; this lets the next read see "False".
            m_Burn.StringVariables["DeauthenticateLicense"] = "yes";
            Assert.True(m_Variables.DeauthenticateLicense);

            m_Burn.StringVariables["DeauthenticateLicense"] = "False";
            Assert.False(m_Variables.DeauthenticateLicense);

            m_Burn.StringVariables["DeauthenticateLicense"] = "True";
            // "False" parsed, so it was cached and the engine's later "True" is never read.
            Assert.False(m_Variables.DeauthenticateLicense);

            // Setting the property replaces the cached value.
            m_Variables.DeauthenticateLicense = true;
            Assert.True(m_Variables.DeauthenticateLicense);
        }

        [Fact]
        public void LicenseKeyIsReadFromTheEngineOnceUnlessASetValueWins()
        {
            // An undefined key reads as empty and is not cached, because the next read picks up
            // the engine's value.
            Assert.Equal(string.Empty, m_Variables.LicenseKey);

            m_Burn.StringVariables["LicenseKey"] = "ABCD-1234";
            Assert.Equal("ABCD-1234", m_Variables.LicenseKey);

            m_Burn.StringVariables["LicenseKey"] = "EF56-7890";
            // The first non-empty read is cached, so the engine's new key is ignored until the
            // property is set.
            Assert.Equal("ABCD-1234", m_Variables.LicenseKey);

            m_Variables.LicenseKey = "0000-1111";
            Assert.Equal("0000-1111", m_Variables.LicenseKey);
        }
    }
}
