/*
 * Splits placement text on one separator at a time, with a backslash escape that only applies
 * before that separator. A pass over the path list with ';' leaves "\/" untouched, so SplitPath
 * can still split or keep those slashes afterwards. Each part is trimmed.
 */
using System.Collections.Generic;
using System.Text;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Reads catalog placements: a list of paths separated by ';', each path a list of folders
    /// separated by '/' (a trailing '/' means the component's own name follows). A '\' before a
    /// separator keeps it as part of the name.
    /// </summary>
    public static class CyCommonPlacementEditor
    {
        public const char PathListSeparator = ';';
        public const char PathSeparator = '/';
        private const char Escape = '\\';

        public static string[] SplitPathList(string pathList)
        {
            return Split(pathList, PathListSeparator, true).ToArray();
        }

        public static string[] SplitPath(string path, bool removeEmpty)
        {
            return Split(path, PathSeparator, removeEmpty).ToArray();
        }

        public static bool HasTrailingSlash(string path)
        {
            // "a/" and "/" count as trailing slashes, but "a\/" does not, because its slash is
            // escaped.
            return !string.IsNullOrEmpty(path) && path[path.Length - 1] == PathSeparator
                && (path.Length < 2 || path[path.Length - 2] != Escape);
        }

        private static List<string> Split(string text, char separator, bool removeEmpty)
        {
            var parts = new List<string>();
            // Null or empty text gives no parts, even when removeEmpty is false.
            if (string.IsNullOrEmpty(text)) return parts;
            var part = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // A backslash before any other character is kept as an ordinary character.
                if (c == Escape && i + 1 < text.Length && text[i + 1] == separator)
                {
                    part.Append(separator);
                    i++;
                }
                else if (c == separator)
                {
                    Add(parts, part, removeEmpty);
                }
                else
                {
                    part.Append(c);
                }
            }
            // Flushes the last part, so SplitPath("a/", false) gives "a" and "".
            Add(parts, part, removeEmpty);
            return parts;
        }

        private static void Add(List<string> parts, StringBuilder part, bool removeEmpty)
        {
            // Trimming makes a part of only spaces empty. For "A/B; C\;D ;;" split on ';', the
            // result is "A/B" and "C;D", and the two empty parts are dropped.
            string s = part.ToString().Trim();
            if (!removeEmpty || s.Length > 0) parts.Add(s);
            part.Length = 0;
        }
    }
}
