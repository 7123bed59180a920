/*
 * Tests for MsiResult.FromStatusCode, which sorts raw status codes into outcomes. Two busy codes
 * fail with the busy message, and one code counts as success but needs a reboot, reported as 3010.
 * Two more codes fail with reboot required and the reboot message. Any other code passes through
 * unchanged with no message. A separate Services.MsiResult succeeds only for 0 and 3010.
 */
using Vellalia.eSankey.Installer.Bootstrap.Properties;
using Xunit;

namespace Vellalia.eSankey.Installer.Bootstrap.Tests
{
    public class MsiResultTests
    {
        [Theory]
        [InlineData(unchecked((int)0x80070652))]
        [InlineData(unchecked((int)0x80240016))]
        public void BusyFailsWithTheBusyMessage(int status)
        {
            var result = MsiResult.FromStatusCode(status);

            Assert.False(result.Succeeded);
            Assert.False(result.RebootRequired);
            // Busy codes keep the raw status as FinalResult and only add the message.
            Assert.Equal(status, result.FinalResult);
            Assert.Equal(Resources.ErrorMsiResultBusy, result.ErrorMessage);
        }

        [Fact]
        public void APendingRebootSucceedsWithRebootRequired()
        {
            var result = MsiResult.FromStatusCode(unchecked((int)0x80048BC7));

            Assert.True(result.Succeeded);
            Assert.True(result.RebootRequired);
            // Here FinalResult is replaced by 3010 instead of the raw code, and Succeeded is true
            // even though the input is a failure-style negative value.
            Assert.Equal(3010, result.FinalResult);
            Assert.False(result.HasErrorMessage());
        }

        [Theory]
        [InlineData(unchecked((int)0x8004C000))]
        [InlineData(unchecked((int)0x80044000))]
        public void ARequiredRebootOrABlockFailsWithTheRebootMessage(int status)
        {
            // Both codes set RebootRequired, but unlike the pending-reboot code they fail and
            // carry the reboot message.
            var result = MsiResult.FromStatusCode(status);

            Assert.False(result.Succeeded);
            Assert.True(result.RebootRequired);
            Assert.Equal(Resources.ErrorMsiResultReboot, result.ErrorMessage);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(-1, false)]
        public void OtherCodesPassThroughWithoutMessage(int status, bool succeeded)
        {
            // For codes without a mapping, 0 counts as success and -1 as failure, FinalResult is
            // the input, and there is no message.
            var result = MsiResult.FromStatusCode(status);

            Assert.Equal(succeeded, result.Succeeded);
            Assert.False(result.RebootRequired);
            Assert.Equal(status, result.FinalResult);
            Assert.False(result.HasErrorMessage());
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(3010, true)]
        [InlineData(1603, false)]
        public void AServicesResultSucceedsOnlyForSuccessAndRebootCodes(int status, bool succeeded)
        {
            // This is a different MsiResult type, in the Services namespace. The rows show 3010
            // counting as success while 1603 does not.
            Assert.Equal(succeeded, Services.MsiResult.FromStatusCode(status).Succeeded);
        }
    }
}
