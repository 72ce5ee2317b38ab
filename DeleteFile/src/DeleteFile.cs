/*
 * Deletes one file, either permanently or by moving it to the recycle bin. Run merges the Path
 * template against the scope, then branches on PermanentlyDelete. Validate rejects a blank Path
 * before the action runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using Cane;
using SDK;
using SDK.TypeEditors;
using Microsoft.VisualBasic.FileIO;
using DeleteFile.Properties;
using System.Xml.Serialization;
using SDK.Attributes;

namespace DeleteFile
{
    [Description("Move a file to the recycle bin or permanently delete.")]
    [DisplayName("Delete File")]
    [TabGroup("File")]
    public class DeleteFile : ITreeObject, IAction, IValidate
    {
        /// <summary>
        /// Sets Title and Path to the same values their DefaultValue attributes declare, so a new
        /// action starts with those defaults.
        /// </summary>
        public DeleteFile()
        {
            Title = "Delete File";
            Path = "{{ path }}";
        }

        [XmlAttribute]
        [Description("If true the file is permanently deleted from your computer and cannot be recovered. If false it is sent to the recycle bin.")]
        [DefaultValue(false)]
        [Category("Settings")]
        [DisplayName("Permanently Delete")]
        public bool PermanentlyDelete { get; set; }

        [XmlAttribute]
        [DefaultValue("{{ path }}")]
        [Description("Path to the file to delete.")]
        [Editor(typeof(TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Settings")]
        [DisplayName("Path")]
        public string Path { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public Image Icon { get { return Resources.DeleteFile; } }

        #region TitledTreeObject

        [XmlAttribute]
        [Description("Change the title to help document your project.")]
        [Category("Description")]
        [Browsable(true)]
        [DefaultValue("Delete File")]
        public string Title { get; set; }

        #endregion TitledTreeObject

        #region IAction

        public void Run(IContext scope)
        {
            // The template is merged at run time, so the final path depends on the scope's values.
            // Validate only sees the unmerged text.
            var path = Cane.Template.Merge(scope, Path);

            if (PermanentlyDelete)
            {
                // Skips the recycle bin entirely. File.Delete raises no error if the file is
                // already absent.
                File.Delete(path);
                Logger.LogMessage(string.Format("Permanently deleted file {0}", path), false);
                return;
            }

            // The VisualBasic FileSystem call can send the file to the recycle bin.
            // OnlyErrorDialogs shows a dialog only when the delete fails.
            FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);

            Logger.LogMessage(string.Format("Moved file {0} to the recycle bin.", path), false);
        }

        #endregion IAction

        #region IValidate
        public string Validate()
        {
            // A null, empty or whitespace-only Path fails validation. Any other text passes, even
            // if it is not a valid path.
            if (!String.IsNullOrWhiteSpace(Path))
                return null;

            return "Path cannot be empty in Delete File action.";
        }
        #endregion IValidate
    }
}
