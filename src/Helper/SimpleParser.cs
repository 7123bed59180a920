/*
 * Splits text into a flat list of nodes: plain text runs with an empty name, and elements written
 * as <name>content</name>, whose names are lower-cased. Parse trims the input once, then calls
 * TakeFirstElement repeatedly. Each call returns the unparsed remainder. For example,
 * "ab<b>x</b>cd" gives ("", "ab"), ("b", "x"), ("", "cd"). Tags do not nest, so the first matching
 * close tag ends the content. Tags with attributes, or with empty content, are not recognised as
 * elements.
 */
using System;
using System.Collections.Generic;

namespace Vellalia.eSankey.Installer.Bootstrap.Helper
{
    public class SimpleNode
    {
        public string Name { get; }

        public string Content { get; }

        public SimpleNode(string name, string content)
        {
            Name = name;
            Content = content;
        }
    }

    public class SimpleParser
    {
        public static List<SimpleNode> Parse(string text)
        {
            var result = new List<SimpleNode>();
            // Only the whole input is trimmed; whitespace between elements stays in the plain text
            // nodes. Empty input still goes through the loop once and yields a single node with
            // empty content.
            text = text.Trim();
            do
            {
                text = TakeFirstElement(result, text);
            } while (text.Length > 0);

            return result;
        }

        /// <summary>
        /// Scans '&lt;' positions from left to right until one opens a named tag with a later close
        /// tag and non-empty content. Text before it becomes an unnamed node. If no such tag is
        /// found, the whole remaining text becomes one unnamed node and an empty remainder is
        /// returned, which ends Parse.
        /// </summary>
        private static string TakeFirstElement(List<SimpleNode> list, string text)
        {
            var name = string.Empty;
            var content = string.Empty;

            var startIndex = -1;         
            var endIndex = 0;
            
            do
            {
                // Find tag start and end
                startIndex = text.IndexOf("<", startIndex + 1, StringComparison.InvariantCulture);
                var tagEndIndex = text.IndexOf(">", startIndex + 1, StringComparison.InvariantCulture);

                // This skips a '<' with no later '>'. When '<' is not found at all, startIndex is
                // -1, nothing before a '>' is taken as a tag, and the while condition stops the loop.
                if (startIndex < 0 || startIndex >= tagEndIndex) continue;
               
                // A tag such as "<b class>" gives the name "b class", which fails IsIdentifier, so
                // that '<' is skipped.
                name = text.Substring(startIndex + 1, tagEndIndex - startIndex - 1).ToLower();
                if (!IsIdentifier(name))
                {
                    continue;
                }

                var endTag = "</" + name + ">";
                // The close tag is matched ignoring case, so "<B>x</b>" is accepted with the name
                // "b".
                var contentEndIndex = text.IndexOf(endTag, tagEndIndex + 1, StringComparison.OrdinalIgnoreCase);
                if (contentEndIndex < 0)
                {
                    continue;
                }

                content = text.Substring(tagEndIndex + 1, contentEndIndex - tagEndIndex - 1);
                endIndex = contentEndIndex + endTag.Length;

            } while (content.Length == 0 && startIndex >= 0);

            if (string.IsNullOrEmpty(content))
            {
                list.Add(new SimpleNode(string.Empty, text));
                return string.Empty;
            }

            if (startIndex > 0)
            {
                list.Add(new SimpleNode(string.Empty, text.Substring(0, startIndex)));
            }
            list.Add(new SimpleNode(name, content));
            return text.Substring(endIndex);

        }

        /// <summary>
        /// Requires a letter or underscore first, then only letters, digits or underscores: "_a1"
        /// passes, while "1a" and "a-b" fail. char.IsLetter also accepts non-ASCII letters.
        /// </summary>
        public static bool IsIdentifier(string text)
        {
            if (string.IsNullOrEmpty(text) || (!char.IsLetter(text[0]) && text[0] != '_'))
            {
                return false;
            }

            for (var i = 1; i < text.Length; i++)
            {
                if (!char.IsLetterOrDigit(text[i]) && text[i] != '_')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
