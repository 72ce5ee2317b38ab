using System.Text;

namespace SDK
{
    /// <summary>
    /// A set of static methods for manipulating <see cref="string"/>s.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Inserts a space character before each upper-case character in <paramref name="value"/>.
        /// </summary>
        /// <param name="value">The value which should be treated.</param>
        /// <returns>The space-inserted value.</returns>
        public static string Spacify(string value)
        {
            var sb = new StringBuilder();
            foreach (char c in value)
            {
                // The length check skips the first character, so "FileName" becomes "File Name",
                // not " File Name"; capitals in a row each get a space, as "ID" gives "I D".
                if (sb.Length > 0 && char.IsUpper(c))
                {
                    sb.Append(' ');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
