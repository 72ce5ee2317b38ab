using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SDK
{
    /// <summary>
    /// Contains low-level shell APIs for interacting with file system items.
    /// </summary>
    public static class Shell
    {
        /// <summary>
        /// <para>Gets all the shell attributes for the specified file.</para>
        /// </summary>
        /// <param name="path">The path of the file of interest.</param>
        /// <returns>A <see cref="Dictionary{TKey,TValue}"/> containing the shell attributes.</returns>
        public static Dictionary<string, object> GetShellAttributesForFile(string path)
        {
            var attrs = new Dictionary<string, object>();

            dynamic shellFolder = GetShell32NameSpaceFolder(Path.GetDirectoryName(path));
            // No fixed upper bound: the loop runs until the shell reports a blank column name.
            for (int i = 0;; i++)
            {
                // Passing null as the item returns the column header name for index i rather than
                // a file value.
                string attrName = shellFolder.GetDetailsOf(null, i);
                // the index isn't found so it must be finished
                if (string.IsNullOrEmpty(attrName))
                {
                    break;
                }

                // get the file item and the String property value
                dynamic folderItem = shellFolder.ParseName(Path.GetFileName(path));
                // Values come back as display text from the shell, not typed data, so the
                // dictionary holds strings.
                string value = shellFolder.GetDetailsOf(folderItem, i);

                // Two headers that reduce to the same cleaned name overwrite each other; the later
                // index wins.
                attrs[SanitizeName(attrName)] = value;
            }

            return attrs;
        }

        /// <summary>Retrieves an ordered list of all the file attribute names.</summary>
        /// <returns>An <see cref="IEnumerable{T}"/> of <see cref="string">attribute names</see>.
        /// </returns>
        public static IEnumerable<string> GetAttributeNames()
        {
            // The config file is read only as a sample file to list the column names; names with
            // no letters clean to empty and are dropped.
            return GetShellAttributesForFile(Paths.GetConfigFilePath()).Select(pair => pair.Key).Where(s => !string.IsNullOrWhiteSpace(s)).OrderBy(s => s);
        }

        /// <summary>Converts from any arbitrary name to the standard shell-based attribute name.</summary>
        /// <param name="value">The name of the attribute.</param>
        /// <returns>A standardized shell-based name.</returns>
        private static string SanitizeName(string value)
        {
            // Keeps letters only, lowercased: "Date modified" becomes "datemodified".
            return string.Join("", value.Where(char.IsLetter).Select(char.ToLower));
        }

        /// <summary>
        /// Get the Shell32 "NameSpace" object used to get extended properties from a file
        /// </summary>
        /// <param name="folder">folder to get the object of</param>
        /// <returns>Shell32 NameSpace object</returns>
        private static object GetShell32NameSpaceFolder(string folder)
        {
            Type shellAppType = Type.GetTypeFromProgID("Shell.Application");
            dynamic shell = Activator.CreateInstance(shellAppType);
            return shell.Namespace(folder);
        }
    }
}
