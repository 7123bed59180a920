/*
 * Fixes how StringProcessor finds licence keys in pasted text and how SimpleParser splits text
 * into plain runs and elements, using small inputs with their expected results.
 */
using System;
using System.Linq;
using Vellalia.eSankey.Installer.Bootstrap.Helper;
using Xunit;

namespace Vellalia.eSankey.Installer.Bootstrap.Tests
{
    public class LicenseKeyTextTests
    {
        private static readonly string NewLine = Environment.NewLine;

        [Fact]
        public void AKeyWrappedOverTwoLinesIsJoined()
        {
            // The key breaks after a hyphen at a line end; the spaces and line break around the
            // break are dropped when the two parts are joined.
            var text = "Your key:" + NewLine + " ABCD-1234-" + NewLine + "EF56-7890 " + NewLine + "Thank you";

            Assert.Equal(new[] { "ABCD-1234-EF56-7890" }, StringProcessor.ExtractKeys(text));
        }

        [Fact]
        public void TwoKeysOnFollowingLinesStayApart()
        {
            var text = "ABCD-1234" + NewLine + "EF56-7890";

            // Without a trailing hyphen, keys on following lines stay separate, and ExtractKey
            // returns the first of them.
            Assert.Equal(new[] { "ABCD-1234", "EF56-7890" }, StringProcessor.ExtractKeys(text));
            Assert.Equal("ABCD-1234", StringProcessor.ExtractKey(text));
        }

        [Fact]
        public void LowercaseKeysAreRejected()
        {
            Assert.Empty(StringProcessor.ExtractKeys("abcd-1234"));
            // When no key is found, ExtractKey returns an empty string, not null.
            Assert.Equal(string.Empty, StringProcessor.ExtractKey("abcd-1234"));
        }

        [Fact]
        public void AKeyMustBeBoundedByTheEdgesOrOtherCharacters()
        {
            Assert.Equal("ABCD-1234", StringProcessor.ExtractLicenseKey("Key: (ABCD-1234)."));
            // A letter before the key, or a '+' after it, blocks the match, while the parentheses
            // and period in the first case do not.
            Assert.Equal(string.Empty, StringProcessor.ExtractLicenseKey("XABCD-1234"));
            Assert.Equal(string.Empty, StringProcessor.ExtractLicenseKey("ABCD-1234+"));
        }

        [Fact]
        public void SimpleParserSplitsTextIntoPlainRunsAndElements()
        {
            var nodes = SimpleParser.Parse(" Press <B>Next</b> or <i>unclosed and <1>x</1> done ");

            // Tag names match regardless of case and come back in lower case, so "<B>Next</b>"
            // gives "b". An unclosed <i> and a tag named by a digit stay in the plain run. Only
            // the ends of the whole text lose their spaces.
            Assert.Equal(new[] { ("", "Press "), ("b", "Next"), ("", " or <i>unclosed and <1>x</1> done") },
                nodes.Select(x => (x.Name, x.Content)));
        }
    }
}
