/*
 * Runs an external program or batch file as a tree action. Run checks that Program exists, merges
 * the Parameters template against the given scope into a command line, starts the process and
 * waits up to Timeout seconds for it. It then judges the exit code according to CheckReturnValue,
 * and every failure surfaces as an exception thrown to the caller. Initialise fills Program from a
 * file dialog when the action is first created. Validate repeats Run's existence check so a
 * missing program can be reported before anything runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Cane;
using RunProgram.Properties;
using SDK;
using SDK.Attributes;
using SDK.TypeConverters;
using SDK.TypeEditors;

namespace RunProgram
{
    [Description("Run an external program or batch file.")]
    [DisplayName("Run Program")]
    [TabGroup("Execute")]
    public class RunProgram : ITreeObject, IValidate, IInitialisableTreeObject, IRetryableAction, IAction
    {

        [Editor(typeof(FileTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Settings"),
         XmlAttribute,
        Description("Path to program to run."),
        PathDescriptionAttribute("Select program to run."),
        PathFilter("Programs (*.exe;*.cmd;*.bat)|*.exe;*.cmd;*.bat|All files (*.*)|*.*")]
        public string Program { get; set; }

        [Description("Parameters to pass on the command line. Use template fields for dynamic parameters."),
        DefaultValue("{{ path }}"),
        XmlAttribute,
        Category("Settings"), Editor(typeof(TemplateTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Parameters { get; set; }

        /// <summary>
        /// The wait is converted in Run: any value above zero becomes milliseconds, while 0 and
        /// every negative value turn into an unlimited wait.
        /// </summary>
        [Description("Time to wait for the program to exit in seconds. Enter 0 for no timeout, -1 for infinite wait."),
         XmlAttribute, 
         DefaultValue(300),
         Category("Settings")]
        public int Timeout { get; set; }

        [Description("Run the program minimised."),
        Category("Settings"),
        DefaultValue(false),
        XmlAttribute]
        public bool Minimised { get; set; }

        /// <summary>
        /// Read only after the process has exited; Continue ignores the exit code entirely.
        /// </summary>
        [Description("Check the return value and throw exception if it doesn't match expectation."),            
         XmlAttribute,
        DisplayName("Check Return Value"),
        Category("Settings"),
        DefaultValue(CheckReturnValue.Continue),
        TypeConverter(typeof(CheckReturnValueConverter))
        ]
        public CheckReturnValue CheckReturnValue { get; set; }

        [Category("Settings"), Description("Retry action on failure.")]
        public Retry Retry { get; set; }

        #region BuiltIn

        #region Generic
        
        [XmlIgnore,
        Browsable(false)]
        public System.Collections.Generic.List<ProxyTreeObject> Children { get; set; }
        
        [Browsable(false)]
        public Image Icon
        {
            get { return Resources.RunProgram; }
        }
        #endregion

        #region Title
        [Category("Description"),
                 DefaultValue("Run Program"),
                 Browsable(true),
                 Description("Change the title to help document your project."),
                 XmlAttribute]
        public string Title { get; set; }

        #endregion

        #endregion

        public RunProgram()
        {
            // Gives Timeout, Parameters, Title and the other properties the values named in their
            // DefaultValue attributes before any settings are applied.
            this.InitialisePropertiesFromDefaultValues();
        }

        public void Run(IContext scope)
        {
            // File.Exists is false for a null or empty path, so an unset Program also stops here,
            // before the template is merged or anything is started.
            if (!System.IO.File.Exists(this.Program))
            {
                throw new ApplicationException(string.Format("Program does not exist: '{0}'", this.Program));
            }

            // Template fields such as the default "{{ path }}" are filled from the scope, so the
            // arguments can differ on each run.
            string parameters = Template.Merge(scope, this.Parameters);

            // ErrorDialog is false, so a failed start raises an exception rather than showing a
            // dialog. The using block disposes only this Process handle when Run leaves.
            using var process = new Process
                {
                    StartInfo =
                        {
                            Arguments = parameters,
                            FileName = this.Program,
                            ErrorDialog = false,
                            WindowStyle = Minimised ? ProcessWindowStyle.Minimized : ProcessWindowStyle.Normal,
                        }
                };

            // Start returns false when no new process was started, which is treated the same as a
            // failed launch.
            bool started = process.Start();
            if (!started)
            {
                throw new ApplicationException(string.Format("Unable to start program {0} with parameters {1}", this.Program, parameters));
            }

            // Example: Timeout 300 gives 300000 ms; Timeout 0 or -1 gives -1, which WaitForExit
            // treats as waiting indefinitely.
            var timeout = this.Timeout > 0 ? this.Timeout*1000 : -1;// milliseconds

            // If the waiting thread is interrupted, the interrupt goes on to the caller before the
            // exit-code check, which reads ExitCode and so needs the process to have exited.
            try
            {
                // A false result means the limit passed while the program was still running, so no
                // exit code exists yet and the check below must be skipped.
                if (!process.WaitForExit(timeout))
                {
                    throw new ApplicationException(
                        string.Format(
                            "Program {0} with parameters {1} hasn't exited within {2} seconds.",
                            this.Program,
                            parameters, 
                            this.Timeout));
                }
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            
            // Reaching this point means WaitForExit returned true, so ExitCode is available.
            switch (CheckReturnValue)
            {
                case CheckReturnValue.ThrowOnError:
                    if (process.ExitCode != 0)
                    {
                        throw new ApplicationException("Application exited with exit code " + process.ExitCode);
                    }
                    break;
                // This inverts the usual meaning: a zero (success) exit code is treated as the
                // error case.
                case CheckReturnValue.ThrowOnSuccess:
                    if (process.ExitCode == 0)
                    {
                        throw new ApplicationException("Application exited with exit code " + process.ExitCode);
                    }
                    break;
                case CheckReturnValue.Continue:
                    break; 
                // Reached only for a value outside the three named members, for example an integer
                // cast to the enum.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region Implementation of IInitialisableTreeObject

        /// <summary>
        /// Returns true only when the user confirms a file; on cancel Program is left unchanged and
        /// false is returned.
        /// </summary>
        public bool Initialise(Form form)
        {
            var openFileDlg = new OpenFileDialog()
            {
                Title = "Select the program to run", 
                Multiselect = false, 
                CheckFileExists = true, 
                CheckPathExists = true, 
                DefaultExt = "exe",
                Filter = "Programs (*.exe;*.cmd;*.bat)|*.exe;*.cmd;*.bat|All files (*.*)|*.*",
            };

            if (openFileDlg.ShowDialog(form) == DialogResult.OK)
            {
                this.Program = openFileDlg.FileName;
                return true;
            }

            return false;
        } 

        #endregion

        #region Implementation of IValidate

        /// <summary>
        /// A null result means the action is valid; any string is the message to show the user.
        /// </summary>
        public string Validate()
        {
            if (!System.IO.File.Exists(this.Program))
            {
                return "Program property in the Run File action must exist.";
            }

            return null;
        } 

        #endregion
    }
}
