using System.Collections.Generic;
using System.ComponentModel;
using SDK;
using SDK.Attributes;
using System.Xml.Serialization;
using System.Drawing;
using SDK.TypeEditors;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using FolderAttachment.Properties;
using System.Linq;

namespace FolderAttachment
{
    /// <summary>
    /// Allows you to use all the files in a specified folder.
    /// </summary>
    [DisplayName("Folder of Files")]
    [Description("Files read from a folder at runtime.")]
    [TabGroup("Files")]
    public partial class FolderAttachment : ITreeObject, IValidate, IAttachments, IInitialisableTreeObject
    {
        [Category("Settings")]
        [XmlAttribute]
        [Editor(typeof(FolderTypeEditor), typeof(UITypeEditor))]
        [Description("The folder to draw the files from.")]
        public string Folder { get; set; }

        [XmlAttribute]
        [DefaultValue("{{ current_path | getmimetype }}")]
        [DisplayName("Content Type")]
        [Category("Settings")]
        public string ContentType { get; set; }

        [DisplayName("File patterns to match")]
        [Category("Settings")]
        [Description("A comma separated list of file patterns to match.")]
        [XmlAttribute]
        public string FilesToMatch { get; set; }

        [Description("A comma separated list of file patterns to ignore.")]
        [DisplayName("File patterns to ignore")]
        [Category("Settings")]
        [XmlAttribute]
        public string FilesToIgnore { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        [DefaultValue("Folder of Files")]
        [Browsable(true)]
        [XmlAttribute]
        [Description("Change the title to help document your project.")]
        [Category("Description")]
        public string Title { get; set; }

        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public Image Icon
        {
            get { return Resources.FolderAttachment; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderAttachment" /> class.
        /// </summary>
        public FolderAttachment()
        {
            Title = "Folder of Files";
            // The content type is a template merged per file, so each file gets its own type from
            // its path rather than one fixed value.
            ContentType = "{{ current_path | getmimetype }}";
        }

        /// <summary>
        /// Initialises the tree object.
        /// </summary>
        /// <param name="form">The form this object will belong to.</param>
        public bool Initialise(Form form)
        {
            var dialog = new FolderBrowserDialog { Description = "Select the folder you want to draw the files from:" };
            // Any result other than OK leaves Folder and Title unchanged and returns false.
            if (dialog.ShowDialog(form) == DialogResult.OK)
            {
                Folder = dialog.SelectedPath;
                Title = string.Format("Folder of Files ({0})", Folder);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Validates the object for correct settings.
        /// </summary>
        /// <returns>
        /// A validation string containing any errors or notifications. Null/empty if no errors or notifications.
        /// </returns>
        public string Validate()
        {
            // Directory.Exists is false for null or empty, so this one test also rejects a blank
            // Folder.
            if (!Directory.Exists(Folder))
            {
                return "The Folder property cannot be blank and must exist.";
            }

            return null;
        }

        /// <summary>
        /// Gets the attachments.
        /// </summary>
        public IEnumerable<AttachmentDetail> GetAttachments(Cane.IContext scope)
        {
            // Lazy sequence: files are listed, filtered and opened only as the caller enumerates,
            // so a missing Folder fails here at enumeration time; Validate checks Folder first.
            // Only the folder's top level is searched, never subfolders.
            return Directory.EnumerateFiles(Folder).Where(file => IsMatched(file) && !IsIgnored(file)).Select(file => GetAttachmentDetail(scope, file)).Where(detail => detail != null);
        }

        /// <summary>
        /// Returns null for a file that cannot be opened, and GetAttachments drops those nulls, so
        /// one locked file never stops the rest.
        /// </summary>
        private AttachmentDetail GetAttachmentDetail(Cane.IContext scope, string file)
        {
            try
            {
                var context = new Cane.Context(scope);
                // The path is set on the new context, so the caller's scope is left as it was.
                context.SetValue("current_path", file);
                // The opened stream goes to the caller inside the detail and is not closed here.
                return new AttachmentDetail
                {
                    ContentType = Cane.Template.Merge(context, ContentType),
                    Name = Path.GetFileName(file),
                    Stream = new FileStream(file, FileMode.Open, FileAccess.Read),
                    OriginalPath = file
                };
            }
            catch(IOException)
            {
                Logger.LogMessage(string.Format("Skipping attachment {0} because it is locked by another process.", file), true);
                return null;
            }
        }

        /// <summary>
        /// A null, empty or all-whitespace pattern list counts as no pattern.
        /// </summary>
        private static bool IsMatchPattern(string val)
        {
            return !string.IsNullOrWhiteSpace(val);
        }

        private static bool IsIgnorePattern(string val)
        {
            return !string.IsNullOrWhiteSpace(val);
        }
    }
}
