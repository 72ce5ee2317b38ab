/*
 * Runs actions that call outside programs through Runner.Run on real files in a temporary folder.
 * It then checks their output files, the log text, the exceptions thrown or the success variable.
 * xUnit makes a new instance for each test, so the constructor points Paths.ConfigDirectoryPath at
 * that instance's folder and Dispose deletes the folder afterwards. The helpers create input files
 * and a Context that carries path and base_path. The mail test also starts a Python SMTP sink and
 * waits for it to report that it is ready.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Cane;
using SDK;
using Xunit;

namespace FolderAgent.Tests
{
    // Actions that hand work to outside programs: gs, pwsh (PWSH or PATH), espeak-ng, an aiosmtpd sink.
    [Collection("Paths")]
    public class ExternalActionTests : IDisposable
    {
        /// <summary>
        /// A new GUID in the name keeps each test's files apart from those of other tests and runs.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "fa-external-" + Guid.NewGuid().ToString("N"));

        public ExternalActionTests()
        {
            Directory.CreateDirectory(_root);
            Paths.ConfigDirectoryPath = Path.Combine(_root, "config");
        }

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Reads as empty until a log file has been written, so the Contains checks fail instead of
        /// throwing.
        /// </summary>
        string Log => File.Exists(Logger.LogFilePath) ? File.ReadAllText(Logger.LogFilePath) : "";

        string NewFile(string name, string text)
        {
            var path = Path.Combine(_root, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// base_path is always the temporary folder that NewFile writes into.
        /// </summary>
        Context Scope(string path)
        {
            var scope = new Context();
            scope.SetValue("path", path);
            scope.SetValue("base_path", _root);
            return scope;
        }

        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time. Going up two
        /// directories from it gives the tests folder that holds smtp_sink.py.
        /// </summary>
        static string TestsFolder([CallerFilePath] string file = "") => Path.GetDirectoryName(Path.GetDirectoryName(file));

        [Fact]
        public void GhostScript_ConvertsPostScriptToEncryptedPdf()
        {
            var scope = Scope(NewFile("page.ps", "%!PS\n/Helvetica findfont 24 scalefont setfont 72 720 moveto (Hello) show showpage\n"));
            // The action reads the executable location from the context, not from its own
            // properties; the next test shows what happens without it.
            scope.SetValue("GhostscriptPath", "/usr/bin/gs");
            var action = new GhostScript.GhostScript { EncryptionRevision = GhostScript.GhostScript.EncryptionRev.R3, OwnerPassword = "secret", Permissions = -3904,
                ProcessColorModel = GhostScript.GhostScript.ColorModel.DeviceCMYK, CompressFonts = false };

            Runner.Run(action, scope);

            // The PDF is expected next to the input with the same base name, so page.ps gives
            // page.pdf.
            var pdf = File.ReadAllText(Path.Combine(_root, "page.pdf"));
            Assert.StartsWith("%PDF-", pdf);
            Assert.Matches("/Filter /Standard .*/R 3 /P (-3904|4294963392) ", pdf); // gs writes the bits unsigned
            Assert.Contains("Converted PostScript file", Log);
        }

        [Fact]
        public void GhostScript_WithoutGhostscriptPath_Throws()
        {
            // With no GhostscriptPath in the scope, the action fails with an ApplicationException
            // carrying this exact message.
            var e = Assert.Throws<ApplicationException>(() => Runner.Run(new GhostScript.GhostScript(), Scope(NewFile("page.ps", "%!PS\n"))));
            Assert.Equal("Ghostscript executable path not configured in options.", e.Message);
        }

        [Fact]
        public void PowerShell_LogsScriptOutput()
        {
            var path = NewFile("a.txt", "x");
            // With no Script set, the action logs the path followed by " in " and base_path.
            Runner.Run(new PowerShellAction.PowerShellAction(), Scope(path));
            Assert.Contains(path + " in " + _root, Log);
        }

        [Fact]
        public void PowerShell_ScriptError_LogsItsLineAndColumnAndFailsTheRun()
        {
            var scope = Scope(NewFile("a.txt", "x"));
            Runner.Run(new PowerShellAction.PowerShellAction { Script = @"Write-Output 'before'\n  Get-Item '/no/such/file'" }, scope);

            // The error reports its position in the script, and output written before the failure
            // still reaches the log. Run returns normally and sets success to false in the scope.
            Assert.Contains("Error: Cannot find path '/no/such/file' because it does not exist. In line 2 column 3 of PowerShell script", Log);
            Assert.Contains(" before", Log);
            Assert.Equal(false, scope.GetValue("success"));
        }

        [Fact]
        public void SayText_SpeaksTheMergedTextWithEspeak()
        {
            var wave = Path.Combine(_root, "speech.wav");
            // The variable directs the speech into this wave file so the test can inspect it.
            // Clearing it in finally keeps later tests unaffected even if Run throws.
            Environment.SetEnvironmentVariable("SPEECH_WAVE_FILE", wave);
            try
            {
                Runner.Run(new SayText.SayText { Text = "The file {{ path | filename }} has arrived." }, Scope(NewFile("a.txt", "x")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SPEECH_WAVE_FILE", null);
            }

            var bytes = File.ReadAllBytes(wave);
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
            // A RIFF header alone could belong to a nearly empty file, so the size check asks for
            // real audio.
            Assert.True(bytes.Length > 20000, "about a second of speech");
        }

        [Fact]
        public void SendMail_DeliversSubjectBodyAndFolderAttachments()
        {
            // Binding to port 0 lets the system pick a free port. The listener stops at once so
            // the sink can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var inbox = Directory.CreateDirectory(Path.Combine(_root, "inbox")).FullName;
            var attachments = Directory.CreateDirectory(Path.Combine(_root, "attach")).FullName;
            File.WriteAllText(Path.Combine(attachments, "one.txt"), "first");
            File.WriteAllBytes(Path.Combine(attachments, "two.bin"), new byte[] { 0, 1, 2, 255 });
            var scope = Scope(NewFile("report.txt", "x"));
            scope.SetValue("SMTPHost", "127.0.0.1");
            // The action reads these settings from the scope: SMTPHost points at the local sink,
            // with no TLS and no login.
            scope.SetValue("SMTPPort", port);
            scope.SetValue("SMTPSecure", false);
            scope.SetValue("SMTPUseAuthentication", false);
            scope.SetValue("SMTPIgnoreSSLErrors", false);
            var mail = new SendMail.SendMail { To = "to@example.com", From = "from@example.com", Subject = "New {{ path | filename }}" };
            mail.Children.Add(new ProxyTreeObject(new FolderAttachment.FolderAttachment { Folder = attachments }));

            // The sink takes its port and its inbox folder as arguments and prints ready once it
            // is listening. Waiting for that line stops the mail from going out before anything
            // can accept it.
            using (var sink = Process.Start(new ProcessStartInfo("/usr/bin/python3", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(TestsFolder(), "smtp_sink.py"), port, inbox))
                { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    Assert.Equal("ready", sink.StandardOutput.ReadLine());
                    Runner.Run(mail, scope);
                }
                finally
                {
                    // Calling Kill in finally stops the sink even when the handshake or the send
                    // fails.
                    sink.Kill();
                }
            }

            // The sink stores the first message in folder 1, with the text as message.txt and each
            // attachment under its own name. That lets the bytes 0, 1, 2, 255 be compared exactly.
            var message = File.ReadAllText(Path.Combine(inbox, "1", "message.txt"));
            // The subject template is merged with the file name, and the body lists the full path
            // of each attached file.
            Assert.Contains("To: to@example.com\nSubject: New report.txt\n\nAttached files:", message);
            Assert.Contains(Path.Combine(attachments, "one.txt"), message);
            Assert.Contains(Path.Combine(attachments, "two.bin"), message);
            Assert.Equal("first", File.ReadAllText(Path.Combine(inbox, "1", "one.txt")));
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(Path.Combine(inbox, "1", "two.bin")));
        }

        [Fact]
        public void SendMail_WithoutSmtpHost_Throws()
        {
            var scope = Scope(NewFile("report.txt", "x"));
            scope.SetValue("SMTPPort", 25);
            scope.SetValue("SMTPSecure", false);
            scope.SetValue("SMTPUseAuthentication", false);
            scope.SetValue("SMTPIgnoreSSLErrors", false);
            var mail = new SendMail.SendMail { To = "to@example.com", From = "from@example.com" };

            // Leaving out SMTPHost, with all other settings present, is enough to raise
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Runner.Run(mail, scope));
        }

        [Fact]
        public void ShellPrint_WithoutPrintVerb_ReportsUnableToPrint()
        {
            var path = NewFile("a.txt", "x");
            // When the file type has no print verb, ShellPrint fails with a message that names the
            // path.
            var e = Assert.Throws<ApplicationException>(() => Runner.Run(new ShellPrint.ShellPrint(), Scope(path)));
            Assert.Equal("Unable to print " + path + " install an application capable of printing this file type.", e.Message);
        }
    }
}
