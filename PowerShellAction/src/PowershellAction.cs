/*
 * Runs the stored script for each file in a fresh PowerShell runspace, with $path and $base_path
 * seeded from the context. Script keeps its lines joined by the two characters backslash and n
 * rather than real line breaks. Initialise turns those markers into real line breaks for editing
 * and back again on OK, and Run restores the line breaks before executing. Errors are logged with
 * their position and set the context's "success" value to false, and ordinary output is logged
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;
using Cane;
using Microsoft.CSharp;
using SDK;
using SDK.Attributes;
using SDK.TypeEditors;

namespace PowerShellAction
{
    [DisplayName("PowerShell Script")]
    [TabGroup("Execute")]
    [Description("Run a PowerShell Script.")]
    public class PowerShellAction : ITreeObject, IValidate, IEditableTreeObject, IInitialisableTreeObject, IRetryableAction
    {
        [DefaultValue("PowerShell Script")]
        [Browsable(true)]
        [XmlAttribute]
        [Description("Change the title to help document your project.")]
        [Category("Description")]
        public string Title { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public Image Icon
        {
            get { return Properties.Resources.Powershell; }
        }

        [Browsable(false)]
        [Editor(typeof(PlainTextTypeEditor),typeof(UITypeEditor))]
        [DefaultValue(@"Write-Output ""$path in $base_path""")]
        [Description("PowerShell Script to run. Use the variable $path to access the path to the file and $base_path to access the monitored folder.")]
        public string Script { get; set; }

        [Category("Settings")]
        [Description("Retry action on failure.")]
        public Retry Retry { get; set; }

        public PowerShellAction()
        {
            Initialiser.InitialisePropertiesFromDefaultValues(this);
        }

        /// <summary>
        /// Returns null when the action is valid and a message otherwise, so a whitespace-only
        /// script counts as empty.
        /// </summary>
        public string Validate()
        {
            if (!string.IsNullOrWhiteSpace(Script))
                return null;
            return "Script cannot be empty in the PowerShell action.";
        }

        public void Dispose()
        {
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        public event EventHandler Disposed;

        [XmlIgnore]
        [Browsable(false)]
        public ISite Site
        {
            // A new site object is built on every read, and assignments are discarded.
            get { return new HotCommandSite(this, "Edit the PowerShell Script."); }
            set { }
        }

        public void Edit(Form form)
        {
            // Editing reuses the same dialog and ignores whether the user confirmed.
            Initialise(form);
        }

        public bool Initialise(Form form)
        {
            var editorForm = new PlainTextForm();
            editorForm.Text = "Edit PowerShell Script";
            // Each backslash-n marker becomes a real line break, so the stored text "a\nb" shows
            // as two lines, a and b.
            editorForm.textBox.Text = string.Join(Environment.NewLine, Script.Split(new[] { @"\n" }, StringSplitOptions.None));
            if (editorForm.ShowDialog(form) == DialogResult.OK)
            {
                // Real line breaks are folded back into markers, so two lines a and b are saved as
                // "a\nb".
                Script = string.Join(@"\n", editorForm.textBox.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
                return true;
            }
            return false;
        }

        public void Run(IContext scope)
        {
            string[] shell_script = Script.Split(new[] { @"\n" }, StringSplitOptions.None);
            var psHost = new Host();
            var iss = InitialSessionState.CreateDefault();
            // Both values are read from the context under these exact keys and are visible to the
            // script as ordinary variables.
            iss.Variables.Add(new SessionStateVariableEntry("path", scope.GetValue("path"), ""));
            iss.Variables.Add(new SessionStateVariableEntry("base_path", scope.GetValue("base_path"), ""));
            // The runspace uses the custom Host and the prepared session state, and both it and
            // the PowerShell instance are disposed when the run ends.
            using (var runspace = RunspaceFactory.CreateRunspace(psHost,iss))
            using (var ps = PowerShell.Create())
            {
                // The runspace must be opened before the PowerShell instance is attached and
                // invoked.
                runspace.Open();
                ps.Runspace = runspace;
                ps.AddScript(string.Join(Environment.NewLine, shell_script));
                // Every pipeline output object is converted to a string for logging.
                var results = ps.Invoke<string>();

                if (ps.HadErrors)
                {
                    foreach (var err in ps.Streams.Error.ReadAll())
                    {
                        Logger.LogMessage(
                            string.Format("{0} In line {1} column {2} of PowerShell script", err,
                                err.InvocationInfo.ScriptLineNumber, err.InvocationInfo.OffsetInLine), true);
                    }
                    // Only failures set this value. A clean run leaves "success" as it was.
                    scope.SetValue("success", false);
                }
                foreach (var result in results)
                {
                    // Output is still logged after errors, so partial results appear in the log.
                    Logger.LogMessage(result,false);
                }
            }
        }
    }
}
