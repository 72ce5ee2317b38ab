/*
 * Renames the file named by the scope's "path" variable to a name built from the NewName template,
 * keeping it in the same directory, then writes the new path back into the scope. Run merges
 * NewName against the scope and treats a result equal to the current full path as a no-op that
 * still logs. An existing destination is deleted or causes an exception, depending on
 * OverwriteDestinationFile. Validate only checks that NewName is not blank.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Xml.Serialization;
using Cane;
using Image = System.Drawing.Image;
using SDK;
using SDK.Attributes;
using SDK.TypeEditors;

namespace CopyFile
{
    [DisplayName("Rename File")]
    [Description("Rename a file.")]
    [TabGroup("File")]
    public class RenameFile : ITreeObject, IAction, IValidate
    {
        public RenameFile()
        {
            Initialiser.InitialisePropertiesFromDefaultValues(this);
        }

        [XmlAttribute]
        [DisplayName("Overwrite Destination")]
        [Description("If true then overwrite the destination file. If false and the destination file exists an " +
                     "exception will be thrown.")]
        [Category("Settings")]
        [DefaultValue(false)]
        public bool OverwriteDestinationFile { get; set; }

        [XmlAttribute]
        [DisplayName("New Name")]
        [Description("The new file name. Use template fields for a dynamic path.")]
        [Category("Settings")]
        [DefaultValue("{{ path | filename }}")]
        [Editor(typeof (TemplateTypeEditor), typeof (UITypeEditor))]
        public string NewName { get; set; }

        [Browsable(true)]
        [XmlAttribute]
        [Description("Change the title to help document your project.")]
        [Category("Description")]
        [DefaultValue("Rename File")]
        public string Title { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        public System.Collections.Generic.List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public Image Icon
        {
            get
            {
                return Properties.Resources.RenameFile;
            }
        }

        public void Run(IContext scope)
        {
            var path = scope.GetValue("path");
            if (path == null)
            {
                throw new ApplicationException("No path variable in RenameFile, check the monitor is set to " +
                                               "download files.");
            }

            var directory = Path.GetDirectoryName(path.ToString());
            // Path.Combine returns the second argument unchanged when it is rooted, so a merged
            // name that is an absolute path moves the file out of the source directory. For
            // example, directory "C:\in" with name "a.txt" gives "C:\in\a.txt".
            var newPath = Path.Combine(directory, Template.Merge(scope, NewName));

            // Ordinal, case-sensitive comparison of the resolved full paths; an exact match means
            // there is nothing to move, so the scope is left as it is.
            if (Path.GetFullPath(path.ToString()).Equals(Path.GetFullPath(newPath)))
            {
                Logger.LogMessage(string.Format("Renamed {0} to {1}", path, newPath));
                return;
            }

            // A new name that differs only in case names the source itself on a case-insensitive
            // file system, so it is not deleted as an existing file.
            if (File.Exists(newPath) && !Path.GetFullPath(path.ToString()).Equals(Path.GetFullPath(newPath), StringComparison.OrdinalIgnoreCase))
            {
                if (OverwriteDestinationFile)
                {
                    // The destination is removed first because File.Move, in this two-argument
                    // form, throws when the target already exists.
                    File.Delete(newPath);
                }
                else
                {
                    throw new ApplicationException("Rename file cannot overwrite existing file " + newPath);
                }
            }

            File.Move(path.ToString(), newPath);
            // Later actions reading "path" from the scope see the renamed file, not the vanished
            // source.
            scope.SetValue("path", newPath);
            Logger.LogMessage(string.Format("Renamed {0} to {1}", path, newPath));
        }

        public string Validate()
        {
            // Returns null when valid; an empty or whitespace-only NewName yields the error
            // message instead.
            if (!string.IsNullOrWhiteSpace(this.NewName))
            {
                return null;
            }

            return "You must specify a new file name in the Rename File action.";
        }
    }
}
