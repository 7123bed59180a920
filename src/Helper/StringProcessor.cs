/*
 * Finds license keys in free text: groups of four uppercase hex digits joined by hyphens.
 * ExtractKeys works line by line and joins a key that is split across lines while the joined text
 * can still grow into a key; it keeps the pieces that end as complete keys. ExtractKey returns the
 * first of these or an empty string. ExtractLicenseKey instead uses one regex over the whole text
 * and needs the key to stand apart from surrounding letters, digits, '-' and '+'.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;

namespace Vellalia.eSankey.Installer.Bootstrap.Helper
{
    internal static class StringProcessor
    {
        public static string ExtractKey(string text)
        {
            var keys = ExtractKeys(text);
            return keys.Count <= 0 ? string.Empty : keys[0];
        }

        public static IList<string> ExtractKeys(string text)
        {
            var keys = new List<string>();
            if (!string.IsNullOrEmpty(text))
            {
                // Splits only on Environment.NewLine, so text that uses another line ending is
                // treated as one line.
                var lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                var keyHalfComplete= false;
                var moglicherSchluessel = string.Empty;
                foreach (var stringLine in lines)
                {
                    var line = stringLine.Trim();
                    // Example: the lines "ABCD-1234-" and "5678" join to "ABCD-1234-5678", which
                    // still fits the open pattern, so the key continues. When a line does not
                    // extend it, the collected text is added if complete. An incomplete piece is
                    // kept, and later lines are still appended to it, until an open line replaces
                    // it.
                    if (keyHalfComplete)
                    {
                        //Es gibt schon brauchbare Reste:
                        var hilfsString = moglicherSchluessel+line;
                        if (line.Length > 0 && IsOpenLicenseKey(hilfsString))
                        {
                            //In dieser Zeile kann der Schluessel weitergehen:
                            moglicherSchluessel = hilfsString;
                        }
                        else
                        { //Hier endet der bisher angesammelte Schluessel:
                            if (IsLicenseKey(moglicherSchluessel))
                            {
                                keys.Add(moglicherSchluessel);
                                moglicherSchluessel = string.Empty;
                                keyHalfComplete = false;
                            }

                            if (IsOpenLicenseKey(line))
                            {
                                //In dieser Zeile beginnt der zweite Schluessel:
                                moglicherSchluessel = line;
                            }
                        }
                    }
                    // Also restarts collection right after a completed key was added above,
                    // because keyHalfComplete was reset there.
                    if (!keyHalfComplete && IsOpenLicenseKey(line))
                    {
                        //In dieser Zeile beginnt der erste Schluessel:
                        moglicherSchluessel = line;
                        keyHalfComplete = true;
                    }
                }
                //jetzt noch den letzten Schlüssel untersuchen:
                if (IsLicenseKey(moglicherSchluessel))
                {
                    keys.Add(moglicherSchluessel);
                }
            }
            return keys;
        }


        /// <summary>
        /// Matches a key prefix: one or more "XXXX-" groups followed by 0 to 4 hex digits, so
        /// "ABCD-" and "ABCD-12" pass. Because a complete key also passes, a whole key on one line
        /// starts collection. RegexStringValidator reports a mismatch by throwing
        /// ArgumentException, which becomes false here.
        /// </summary>
        private static bool IsOpenLicenseKey(string text)
        {
            const string exp = @"^([0-9A-F]{4}\-)+[0-9A-F]{0,4}$";
            var b = new RegexStringValidator(exp);
            try
            {
                b.Validate(text);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Needs at least two groups and a final full group of four: "ABCD-1234" passes, while
        /// "ABCD-" and "abcd-1234" fail.
        /// </summary>
        public static bool IsLicenseKey(string text)
        {
            return Regex.IsMatch(text, @"^([0-9A-F]{4}\-)+[0-9A-F]{4}$");
        }

        public static string ExtractLicenseKey(string text)
        {
            // Example: "Key: ABCD-1234." gives "ABCD-1234", but in "XABCD-1234" the letter before
            // the key stops the match, and an empty string is returned.
            var match = Regex.Match(text, @"(^|[^a-zA-Z0-9-+])(?<licenseKey>([0-9A-F]{4}\-)+[0-9A-F]{4})($|[^a-zA-Z0-9-+])");
            if (match.Success)
            {
                return match.Groups["licenseKey"].Value;
            }
            return string.Empty;
        }
    }
}
