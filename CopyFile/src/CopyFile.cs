/*
 * Copies the file named by the scope's "path" value into a destination built from template-merged
 * settings. Run checks the folder setting, resolves the folder and file name, makes sure the
 * folder exists through CreateFolder, and then clears or refuses an existing target before copying
 * and logging. Validate repeats the empty-folder check, but returns a message instead of throwing.
 */
using System;
using System.Collections.Generic;
using Cane;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using SDK;
using SDK.Attributes;
using System.IO;
using System.Drawing.Design;
using SDK.TypeEditors;

namespace CopyFile
{
    [Description("Copy a file to a new folder with the same or a new name.")]
    [TabGroup("File")]
    [DisplayName("Copy File")]
    public class CopyFile : ITreeObject, IRetryableAction
    {
        // Properties
        [Category("Settings")]
        [Description("Retry action on failure.")]
        public Retry Retry { get; set; }

        /// <summary>
        /// When false, an existing target file makes Run throw rather than replace it.
        /// </summary>
        [DisplayName("Overwrite Destination")]
        [Description("If true then overwrite the destination file. If false and the destination file exists an exception will be thrown.")]
        [Category("Settings")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool OverwriteDestinationFile { get; set; }

        [Editor(typeof(TemplateTypeEditor), typeof(UITypeEditor))]
        [Category("Settings")]
        [DisplayName("Destination Folder")]
        [XmlAttribute]
        [Description("The destination folder to copy the file to. Use template fields for a dynamic path. Cannot be empty")]
        public string DestinationFolder { get; set; }

        /// <summary>
        /// Unlike DestinationFolder this may be left blank. Run then falls back to the source
        /// file's own name.
        /// </summary>
        [XmlAttribute]
        [Category("Settings")]
        [DisplayName("Destination File")]
        [Description("The destination file name. Defaults to the original file name. Use template fields for a dynamic path.")]
        [Editor(typeof(TemplateTypeEditor), typeof(UITypeEditor))]
        public string DestinationFile { get; set; }

        // Interfaces
        [XmlIgnore]
        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public Image Icon
        {
            get
            {
                return Properties.Resources.CopyFile; 
            }
        }

        [DefaultValue("Copy File")]
        [XmlAttribute]
        [Category("Description")]
        [Browsable(true)]
        [Description("Change the title to help document your project.")]
        public string Title
        {
            get; set;
        }
        public CopyFile()
        {
            Initialiser.InitialisePropertiesFromDefaultValues(this);
        }
        public void Run(IContext scope)
        {
            // This checks the raw setting before merging. A template that merges to a relative
            // path is caught later by the IsPathRooted check.
            if (string.IsNullOrWhiteSpace(DestinationFolder))
            {
                throw new ApplicationException("Destination Folder has no filename");
            }

            // An earlier step must have placed "path" in the scope. A null value stops the action
            // before any file work.
            dynamic pathValue = scope.GetValue("path");

            // raise exception if no path found    
            if (pathValue == null)
            {
                throw new ApplicationException("No path variable in CopyFile, check the monitor is set to download files.");
            }

            // direct as we cannot explicitly cast to a string, it could be anything.
            dynamic path = pathValue.ToString();
            string destinationFolder = Template.Merge(scope, this.DestinationFolder);

            // A relative folder would resolve against the process's current directory, so only
            // rooted results are accepted.
            if (!Path.IsPathRooted(destinationFolder))
            {
                throw new ApplicationException("Destination Folder in Copy File must be rooted.");
            }
            string destinationFileName = Template.Merge(scope, this.DestinationFile);
            if (string.IsNullOrWhiteSpace(destinationFileName))
            {                
                // if no file name has been specifed then use the sourcefile name.
                destinationFileName = Path.GetFileName(path) ?? "";
            }
            // For example, folder "C:\Out" with no file name and source "D:\In\a.txt" gives
            // "C:\Out\a.txt".
            string destinationFile = Path.Combine(destinationFolder, destinationFileName);

            // The folder is created before the existence check, so the copy target's parent always
            // exists.
            CreateFolder(destinationFolder);

            if (File.Exists(destinationFile))
            {
                if (OverwriteDestinationFile)
                {
                    // The existing file must be deleted first, because the two-argument File.Copy
                    // throws when the target exists.
                    File.Delete(destinationFile);
                }
                else
                {
                    throw new ApplicationException("Copy file cannot overwrite existing file " + destinationFile);
                }
            }

            // Because path is dynamic, this call is bound at runtime.
            File.Copy(path, destinationFile);
            // This line is reached only after a successful copy, so the log never records a copy
            // that failed.
            Logger.LogMessage(string.Format("Copied {0} to {1}", path, destinationFile));
        }
        private static void CreateFolder(string folder)
        {
            // Create output folder for product if it doesnt already exist.
            if (!Directory.Exists(folder))
            {
                // CreateDirectory also creates any missing parent folders along the path.
                Directory.CreateDirectory(folder);
            }
        }
        /// <summary>
        /// Returns null when the settings pass. It checks only the unmerged setting, not what its
        /// template fields produce.
        /// </summary>
        public string Validate()
        {
            if (string.IsNullOrWhiteSpace(DestinationFolder))
            {
                return "You must specify a destination folder in the Copy File action.";
            }

            return null;
        }
    }
}
