/*
 * Defines a workflow action that extracts a zip archive into a folder. Path and DestinationFolder
 * hold template text, which Run merges against the run context just before extraction. Validate
 * rejects a blank destination, and Initialise can fill the destination from a dialog.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using SDK;
using SDK.Attributes;
using Cane;
using System.Xml.Serialization;
using SDK.TypeEditors;
using Ionic.Zip;

namespace Expand
{
    [DisplayName("Expand")]
    [Description("Extract files from a zip file.")]
    [TabGroup("Zip")]
    public class Expand : ITreeObject, IAction, IValidate, IInitialisableTreeObject
    {
        /// <summary>
        /// Path defaults to a template field that Run resolves from scope. DestinationFolder stays
        /// null until Initialise or a setter assigns it.
        /// </summary>
        public Expand()
        {
            Title = "Expand zip file";
            Path = "{{ path }}";
        }

        #region Properties

        [DefaultValue("Expand zip file")]
        public string Title { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public Image Icon
        {
            get { return Properties.Resources.Expand; }
        }

        #endregion

        [DefaultValue("{{ path }}")]
        [XmlAttribute]
        [Category("Settings")]
        [DisplayName("Zip file path")]
        [Description("The zip file to expand. Use template fields for a dynamic path.")]
        [Editor(typeof(TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Path { get; set; }

        [XmlAttribute]
        [Category("Settings")]
        [DisplayName("Destination Folder")]
        [Description("The destination folder to copy the zip file contents to. Use template fields for a dynamic path. Cannot be empty")]
        [Editor(typeof(TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DestinationFolder { get; set; }

        public void Run(IContext scope)
        {
            // The destination is merged before the existence check so the resolved folder is the
            // one that gets created, including any missing parent folders.
            string destination = Template.Merge(scope, this.DestinationFolder);
            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }

            string path = Template.Merge(scope, this.Path);
            Logger.LogMessage(string.Format("Expanding {0} to {1}", path, destination), false);

            // The using block releases the archive handle even when extraction throws.
            using (ZipFile zip = new Ionic.Zip.ZipFile(path))
            {
                // Entries whose names match existing files replace them without any prompt.
                zip.ExtractAll(destination, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        public string Validate()
        {
            // Whitespace-only text counts as missing. A null return means the action is valid.
            if (!String.IsNullOrWhiteSpace(DestinationFolder))
            {
                return null;
            }
            return "You must specify a destination folder in the Expand action.";
        }

        public bool Initialise(Form form)
        {
            using var editor = new TemplateEditor { Text = "Destination Folder" };
            // Cancel or any other non-OK result returns false and leaves DestinationFolder
            // unchanged.
            if (editor.ShowDialog(form) != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }
            else
            {
                // The raw template text is stored, so merging is deferred to Run.
                this.DestinationFolder = editor.templateTextBox.Text;
                return true;
            }
        }
    }
}
