// Stand-in for System.Management.Automation (not in Mono): PowerShell.Invoke hands the script and
// the runspace's variables to the pwsh program (the PWSH environment variable, else pwsh on PATH),
// which runs it in a runspace of its own; its output comes back as strings, its errors as error
// records with their line and column, and a terminating error as a RuntimeException.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Text;

namespace System.Management.Automation
{
    public class PowerShell : IDisposable
    {
        // Runs inside pwsh; each line it writes is a kind (O output, E error, T terminating error)
        // followed by base64 UTF-8 text.
        const string Wrapper = @"param($script)
function Encode($text) { [Convert]::ToBase64String([Text.Encoding]::UTF8.GetBytes([string]$text)) }
$iss = [System.Management.Automation.Runspaces.InitialSessionState]::CreateDefault()
{0}
$runspace = [System.Management.Automation.Runspaces.RunspaceFactory]::CreateRunspace($iss)
$runspace.Open()
$ps = [System.Management.Automation.PowerShell]::Create()
$ps.Runspace = $runspace
[void]$ps.AddScript([IO.File]::ReadAllText($script))
try { foreach ($o in $ps.Invoke[string]()) { 'O ' + (Encode $o) } }
catch { 'T ' + (Encode $_.Exception.InnerException.Message) }
foreach ($e in $ps.Streams.Error) { 'E ' + (Encode $e) + ' ' + $e.InvocationInfo.ScriptLineNumber + ' ' + $e.InvocationInfo.OffsetInLine }
";

        string script = "";

        public static PowerShell Create()
        {
            return new PowerShell();
        }

        public Runspace Runspace { get; set; }

        public PSDataStreams Streams { get; } = new PSDataStreams();

        public bool HadErrors { get; private set; }

        public PowerShell AddScript(string script)
        {
            // Replaces any earlier script, whereas the library's AddScript adds another command
            // after those already added.
            this.script = script;
            return this;
        }

        public Collection<T> Invoke<T>()
        {
            // A Runspace must be set first, whereas the library makes a default runspace when none
            // was given.
            var variables = Runspace.InitialSessionState.Variables;
            var wrapper = Wrapper.Replace("{0}", string.Join(Environment.NewLine, variables.Select((v, i) =>
                "$iss.Variables.Add([System.Management.Automation.Runspaces.SessionStateVariableEntry]::new('" + v.Name.Replace("'", "''") + "', $env:SMA_VARIABLE_" + i + ", ''))")));
            var wrapperFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ps1");
            var scriptFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ps1");
            try
            {
                File.WriteAllText(wrapperFile, wrapper);
                File.WriteAllText(scriptFile, script);
                var info = new ProcessStartInfo
                {
                    FileName = Environment.GetEnvironmentVariable("PWSH") ?? "pwsh",
                    Arguments = "-NoLogo -NoProfile -NonInteractive -File \"" + wrapperFile + "\" \"" + scriptFile + "\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                // Variables reach pwsh only as their ToString text (null stays null), whereas the
                // library's runspace holds each value as the object itself.
                for (var i = 0; i < variables.Count; i++)
                    if (variables[i].Value != null)
                        info.EnvironmentVariables["SMA_VARIABLE_" + i] = variables[i].Value.ToString();

                string[] lines;
                string errorText;
                using (var process = Process.Start(info))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    lines = process.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    process.WaitForExit();
                    errorText = error.Result.Trim();
                    if (process.ExitCode != 0)
                        throw new RuntimeException(errorText);
                }

                var results = new Collection<T>();
                foreach (var parts in lines.Select(line => line.TrimEnd('\r').Split(' ')))
                {
                    var text = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
                    if (parts[0] == "O")
                        results.Add((T)Convert.ChangeType(text, typeof(T), Runspace.Host.CurrentCulture));
                    else if (parts[0] == "E")
                        Streams.Error.Add(new ErrorRecord(text, new InvocationInfo(int.Parse(parts[2]), int.Parse(parts[3]))));
                    else
                        throw new RuntimeException(text);
                }
                HadErrors = Streams.Error.Count > 0;
                return results;
            }
            finally
            {
                File.Delete(wrapperFile);
                File.Delete(scriptFile);
            }
        }

        public void Dispose()
        {
        }
    }

    public class PSDataStreams
    {
        public PSDataCollection<ErrorRecord> Error { get; } = new PSDataCollection<ErrorRecord>();
    }

    public class PSDataCollection<T>
    {
        List<T> items = new List<T>();

        public int Count { get { return items.Count; } }

        internal void Add(T item)
        {
            items.Add(item);
        }

        public Collection<T> ReadAll()
        {
            var all = new Collection<T>(items);
            items = new List<T>();
            return all;
        }
    }

    public class ErrorRecord
    {
        readonly string message;

        internal ErrorRecord(string message, InvocationInfo invocationInfo)
        {
            this.message = message;
            InvocationInfo = invocationInfo;
        }

        public InvocationInfo InvocationInfo { get; }

        public override string ToString()
        {
            return message;
        }
    }

    public class InvocationInfo
    {
        internal InvocationInfo(int scriptLineNumber, int offsetInLine)
        {
            ScriptLineNumber = scriptLineNumber;
            OffsetInLine = offsetInLine;
        }

        public int ScriptLineNumber { get; }

        public int OffsetInLine { get; }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }
}
