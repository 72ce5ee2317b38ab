/*
 * Moves the file named by the run context's "path" value into a folder built by merging the
 * DestinationFolder template against that same context, under a merged DestinationFile name or,
 * failing that, the source file's own name. Run checks the settings and input before touching the
 * disk. It then creates the folder and clears an existing target only when overwriting is allowed.
 * Finally it calls the replaceable move delegate and logs both paths. Validate repeats the
 * blank-folder check without needing a context.
 */
using Cane;
using SDK;
using SDK.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace MoveFile
{
    [Description("Move and/or rename files.")]
    [TabGroup("File")]
    [DisplayName("Move File")]
    public class MoveFile : ITreeObject, IRetryableAction 
    {
        /// <summary>
        /// Defaults to File.Move and is kept out of the property grid and XML, so replacing it
        /// changes only the final move, not the checks, folder creation or logging around it.
        /// </summary>
        [XmlIgnore, System.ComponentModel.Browsable(false)]
        public Action<string, string> ActionMoveFile = File.Move;
     
        public MoveFile()
        {
            Title = "Move File";
            Initialiser.InitialisePropertiesFromDefaultValues(this);
        }

        [Category("Settings"),
        Description("Retry action on failure.")]
        public Retry Retry { get; set; }

        [DisplayName("Overwrite Destination"),
        Description("If true then overwrite the destination file. If false and the destination file exists an exception will be thrown."),
        Category("Settings"),
        XmlAttribute,
        DefaultValue(false)]
        public bool OverwriteDestinationFile { get; set; }

        [DisplayName("Destination Folder"),
        Description("The destination folder to move the file to. Use template fields for a dynamic path."),
        Editor(typeof(SDK.TypeEditors.TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
        XmlAttribute,
        Category("Settings")]
        public string DestinationFolder { get; set; }

        [DisplayName("Destination File"),
        Description("The destination file name. Defaults to the original file name. Use template fields for a dynamic path."),
        Editor(typeof(SDK.TypeEditors.TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
        XmlAttribute,
        Category("Settings")]
        public string DestinationFile { get; set; }

        #region ITreeObject Members

        [XmlIgnore, System.ComponentModel.Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [System.ComponentModel.Browsable(false)]
        public System.Drawing.Image Icon
        {
            get { return Properties.Resources.MoveFile; }
        }

        [Browsable(true), 
        Description("Change the title to help document your project."), 
        Category("Description"), 
        DefaultValue("Move File"),
        XmlAttributeAttribute]
        public string Title { get; set; }

        public void Run(IContext scope)
        {
            // The folder setting is checked before the path is read, so a blank folder is reported
            // even when the context also lacks a path.
            if (string.IsNullOrWhiteSpace(DestinationFolder))
            {
                throw new ApplicationException("Destination Folder has no filename");
            }

            var path = scope.GetValue("path");
            if (path == null)
            {
                throw new ApplicationException("No path variable in Move File, check the monitor is set to download files.");
            }
            var fileName = path.ToString();

            // Rootedness is checked after merging because template fields may supply the drive or
            // root part of the folder.
            var folder = Template.Merge(scope, DestinationFolder);
            if (!Path.IsPathRooted(folder))
            {
                throw new ApplicationException("Destination Folder in Move File must be rooted.");
            }

            // A null DestinationFile merges as an empty template, and a blank result falls back to
            // the source name, so "C:\in\a.txt" keeps the name "a.txt".
            var name = Template.Merge(scope, DestinationFile ?? "");
            if (string.IsNullOrWhiteSpace(name))
            {
                name = Path.GetFileName(fileName) ?? "";
            }

            // With folder "D:\out" and name "a.txt" this gives "D:\out\a.txt".
            var fullFileName = Path.Combine(folder, name);

            CreateFolder(folder);

            // The default File.Move does not replace an existing target, so an existing file is
            // deleted first only when overwriting is on; otherwise the step stops and names the
            // full target path.
            if (File.Exists(fullFileName))
            {
                if (OverwriteDestinationFile)
                {
                    File.Delete(fullFileName);
                }
                else
                {
                    throw new ApplicationException("Move file cannot overwrite existing file " + fullFileName);
                }
            }

            ActionMoveFile(fileName, fullFileName);

            Logger.LogMessage(string.Format("Moved {0} to {1}", fileName, fullFileName));
        }

        /// <summary>
        /// CreateDirectory also builds any missing parent folders, and the Exists check only skips
        /// the call when the folder is already there.
        /// </summary>
        static void CreateFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        #endregion

        #region IValidate Members

        /// <summary>
        /// Null means the settings pass; rootedness cannot be checked here because it depends on
        /// merged template values, so Run checks it.
        /// </summary>
        public string Validate()
        {
            if (!string.IsNullOrWhiteSpace(DestinationFolder))
            {
                return null;
            }
            return "You must specify a destination folder in the Move File action.";
        }

        #endregion
    }
}
