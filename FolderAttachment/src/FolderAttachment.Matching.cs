using SDK;

namespace FolderAttachment
{
    public partial class FolderAttachment
    {
        /// <summary>
        /// True when the file matches FilesToMatch; an empty list matches every file.
        /// </summary>
        public bool IsMatched(string path)
        {
            return !IsMatchPattern(FilesToMatch) || FilePatterns.Matches(FilesToMatch, path);
        }

        /// <summary>
        /// True when the file matches FilesToIgnore; an empty list ignores none.
        /// </summary>
        public bool IsIgnored(string path)
        {
            return IsIgnorePattern(FilesToIgnore) && FilePatterns.Matches(FilesToIgnore, path);
        }
    }
}
