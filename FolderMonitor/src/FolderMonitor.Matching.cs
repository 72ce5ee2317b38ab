using SDK;

namespace FolderMonitor
{
    public partial class FolderMonitor
    {
        /// <summary>
        /// True when the file matches FilesToMatch; an empty list matches every file.
        /// </summary>
        public bool IsMatched(string path)
        {
            return string.IsNullOrWhiteSpace(FilesToMatch) || FilePatterns.Matches(FilesToMatch, path);
        }

        /// <summary>
        /// True when the file matches FilesToIgnore; an empty list ignores none.
        /// </summary>
        public bool IsIgnored(string path)
        {
            return FilePatterns.Matches(FilesToIgnore, path);
        }
    }
}
