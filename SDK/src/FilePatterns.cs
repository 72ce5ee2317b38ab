using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SDK
{
    /// <summary>
    /// Comma separated file patterns such as "*.txt, report*.pdf", matched against a file name
    /// without regard to case, as on Windows.
    /// </summary>
    public static class FilePatterns
    {
        /// <summary>
        /// True when the file name of the path matches any of the patterns; an empty list matches nothing.
        /// </summary>
        public static bool Matches(string patterns, string path)
        {
            var name = Path.GetFileName(path);
            return (patterns ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pattern => pattern.Trim())
                .Where(pattern => pattern.Length > 0)
                .Any(pattern => Regex.IsMatch(name, ToRegex(pattern), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
        }

        private static string ToRegex(string pattern)
        {
            // "*.*" is every file on Windows, names without an extension too.
            if (pattern == "*.*")
                pattern = "*";
            return "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
        }
    }
}
