using System;
using System.IO;
using System.Security.Cryptography;

namespace Cane {
    public partial class Template {

        private static object CalculateSHA256Hash(dynamic v) {
            using (var stream = File.OpenRead(v.ToString()))
            using ( SHA256Managed sha = new SHA256Managed()) {
                // BitConverter gives "AB-CD-..."; dropping the dashes leaves 64 uppercase hex
                // characters.
                return  BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
            }
        }

        public static dynamic GetMimeType(dynamic v) {
            var extension = Path.GetExtension(v.ToString());
            if (string.IsNullOrWhiteSpace(extension)) return "application/octet-stream";
            // The list is read again on every call, and if the file is missing this throws.
            foreach (var type in File.ReadAllLines(MimeTypesPath)) {
                // Each line must split into exactly two fields, the extension without its dot and
                // then the type; other lines are skipped.
                string[] vals = type.Split(new Char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (vals.Length == 2) {
                    // Substring(1) drops the leading dot that GetExtension keeps, and the match is
                    // case-sensitive, so "file.TXT" does not match a "txt" entry.
                    if (extension.Substring(1) == vals[0]) return vals[1];
                }
            }
            return "application/octet-stream";
        }

        private static string MimeTypesPath { get { return Path.Combine(AppDirectoryPath, "mimetypes.txt"); } }

        private static string AppDirectoryPath {
            get {
                string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", "");
                return Path.GetDirectoryName(codeBase);
            }
        }

        public static string Merge(IContext scope, string template) {
            Template tpl = new Template(template);
            return tpl.Merge(scope);
        }
    }
}
