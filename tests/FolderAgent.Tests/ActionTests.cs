/*
 * Runs each folder action alone through Runner.Run against a Context built by Scope, then checks
 * the files it left and the text it logged. Every test instance makes a fresh temp root. The root
 * holds an in folder for the handled file and a config folder that Paths.ConfigDirectoryPath
 * points at, and Dispose removes the whole root. Settings are templates such as {{ base_path
 * }}/out.txt, so results land beside the handled file, where Out and Log read them back. Children
 * added to lists, branches and archives are wrapped by P first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using Cane;
using CopyFile;
using SDK;
using Xunit;

namespace FolderAgent.Tests
{
    // Each test points Paths.ConfigDirectoryPath (and so the log) at its own temp folder.
    [Collection("Paths")]
    public class ActionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, and the GUID in N format keeps each root
        /// distinct, so no test sees another's files.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "fa-actions-" + Guid.NewGuid().ToString("N"));
        readonly string _in;

        public ActionTests()
        {
            _in = Path.Combine(_root, "in");
            Directory.CreateDirectory(_in);
            // Set before any action runs. The setting is static, so the Paths collection keeps
            // these tests from running alongside others that change it.
            Paths.ConfigDirectoryPath = Path.Combine(_root, "config");
        }

        /// <summary>
        /// Recursive, so the in and config folders and any output folders go with the root.
        /// </summary>
        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Gives empty text before anything has been logged, so a Contains check fails on its
        /// message rather than on a missing file.
        /// </summary>
        string Log => File.Exists(Logger.LogFilePath) ? File.ReadAllText(Logger.LogFilePath) : "";

        string NewFile(string name, string text = "x")
        {
            var path = Path.Combine(_in, name);
            File.WriteAllText(path, text);
            return path;
        }

        // The values FolderMonitor.ProcessFile puts in the context.
        Context Scope(string path, bool isNew = true)
        {
            var scope = new Context();
            scope.SetValue("path", path);
            scope.SetValue("now", DateTime.Now);
            scope.SetValue("base_path", _in);
            // Strips the in folder and one separator, so <in>/a.txt gives a.txt.
            scope.SetValue("relative_path", path.Substring(_in.Length + 1));
            // is_new picks the created or modified wording that LogMessage writes.
            scope.SetValue("is_new", isNew);
            return scope;
        }

        /// <summary>
        /// Children hold proxies, so every child added in these tests is wrapped here first.
        /// </summary>
        static ProxyTreeObject P(ITreeObject child) => new ProxyTreeObject(child);

        /// <summary>
        /// Each write goes to out.txt in the in folder with a bare \n ending, which is why expected
        /// contents end each text with \n.
        /// </summary>
        WriteTextFile Write(string text) => new WriteTextFile { OutputFile = "{{ base_path }}/out.txt", Text = text, LineEnding = WriteTextFile.LineEndingTypeConverter.EndingType.N };

        string Out => File.ReadAllText(Path.Combine(_in, "out.txt"));

        [Fact]
        public void ActionList_RunsChildrenInOrder_WriteTextFileMergesTemplates()
        {
            var list = new ActionList.ActionList();
            list.Children.Add(P(Write("{{ relative_path }}")));
            list.Children.Add(P(Write("{{ path | filenamewithoutextension }}")));

            Runner.Run(list, Scope(NewFile("a.txt")));

            // The children run in order: first relative_path gives a.txt, then the filename
            // without extension gives a. The log shows the default mode appends.
            Assert.Equal("a.txt\na\n", Out);
            Assert.Contains("Appended text to " + Path.Combine(_in, "out.txt"), Log);
        }

        [Fact]
        public void WriteTextFile_OverwriteReplacesTheFile()
        {
            // The old text is written first so the result shows Overwrite dropped it rather than
            // appending after it.
            NewFile("out.txt", "old");
            var write = Write("new");
            write.Mode = WriteTextFile.ModificationType.Overwrite;
            Runner.Run(write, Scope(NewFile("a.txt")));
            Assert.Equal("new\n", Out);
        }

        /// <summary>
        /// In each row, every kind succeeds onto a free name. Only copy with
        /// OverwriteDestinationFile set replaces an existing file, while move and rename refuse
        /// when it is off. A missing source fails with Could not find.
        /// </summary>
        [Theory]
        [InlineData("copy", false, false, true, null)]
        [InlineData("move", false, false, true, null)]
        [InlineData("rename", false, false, true, null)]
        [InlineData("copy", true, true, true, null)]
        [InlineData("move", true, false, true, "cannot overwrite")]
        [InlineData("rename", true, false, true, "cannot overwrite")]
        [InlineData("copy", false, false, false, "Could not find")]
        [InlineData("move", false, false, false, "Could not find")]
        public void CopyMoveRename_ToNewNameInSameFolder(string kind, bool destinationExists, bool overwrite, bool sourceExists, string error)
        {
            var source = sourceExists ? NewFile("a.txt", "new") : Path.Combine(_in, "a.txt");
            var destination = destinationExists ? NewFile("a.bak", "old") : Path.Combine(_in, "a.bak");
            const string name = "{{ path | filenamewithoutextension }}.bak";
            // Copy and move reach the same folder by different templates: base_path for copy, the
            // path's directory for move. The name template turns a.txt into a.bak.
            IAction action = kind == "copy" ? new CopyFile.CopyFile { DestinationFolder = "{{ base_path }}", DestinationFile = name, OverwriteDestinationFile = overwrite }
                : kind == "move" ? new MoveFile.MoveFile { DestinationFolder = "{{ path | directory }}", DestinationFile = name, OverwriteDestinationFile = overwrite }
                : (IAction)new RenameFile { NewName = name, OverwriteDestinationFile = overwrite };
            var scope = Scope(source);

            if (error != null)
            {
                Assert.Contains(error, Record.Exception(() => Runner.Run(action, scope)).Message);
                // A failure leaves the destination as it was: still old if it existed, otherwise
                // absent.
                Assert.Equal(destinationExists ? "old" : null, File.Exists(destination) ? File.ReadAllText(destination) : null);
                return;
            }
            Runner.Run(action, scope);
            Assert.Equal("new", File.ReadAllText(destination));
            // Only copy leaves the source behind.
            Assert.Equal(kind == "copy", File.Exists(source));
            // Only rename points the scope's path at the new file; copy and move leave it on the
            // source.
            Assert.Equal(kind == "rename" ? destination : source, scope.GetValue("path"));
        }

        [Fact]
        public void MoveFile_RetriesThenTheErrorReachesTheCaller()
        {
            var attempts = 0;
            // Count 2 means two retries after the first try, each after a 1 ms delay.
            var move = new MoveFile.MoveFile { DestinationFolder = Path.Combine(_root, "out"), Retry = new Retry { Count = 2, Delay = new Interval(1, Interval.UnitOfMeasure.Milliseconds) } };
            // Replaces the real move with one that counts calls and always throws, so the file
            // never moves.
            move.ActionMoveFile = (from, to) => { attempts++; throw new IOException("disk busy"); };

            Assert.Equal("disk busy", Assert.Throws<IOException>(() => Runner.Run(move, Scope(NewFile("a.txt")))).Message);
            // The first try plus 2 retries gives 3 calls. After the last one, the original
            // IOException reaches the caller, not a wrapped one.
            Assert.Equal(3, attempts);
            Assert.Contains("Error: Move File failed: 'disk busy', retry 2 of 2", Log);
        }

        [Theory]
        [InlineData(true, "Permanently deleted file")]
        [InlineData(false, "to the recycle bin")]
        public void DeleteFile_RemovesTheFile(bool permanently, string logged)
        {
            var path = NewFile("a.txt");
            Runner.Run(new DeleteFile.DeleteFile { PermanentlyDelete = permanently }, Scope(path));
            // Both modes remove the file from the folder; only the logged wording tells them
            // apart.
            Assert.False(File.Exists(path));
            Assert.Contains(logged, Log);
        }

        [Theory]
        [InlineData(true, false, "The file a.txt has been created.")]
        [InlineData(false, true, "Error: The file a.txt has been modified.")]
        public void LogMessage_DefaultMessageNamesTheFile(bool isNew, bool error, string logged)
        {
            // With no message set, the default names the file and says created or modified by
            // is_new. Error makes the logged line start with Error:.
            Runner.Run(new LogMessage.LogMessage { Error = error }, Scope(NewFile("a.txt"), isNew));
            Assert.Contains(logged, Log);
        }

        [Fact]
        public void Sleep_WaitsForItsInterval()
        {
            var watch = Stopwatch.StartNew();
            Runner.Run(new Sleep.Sleep { Time = new Interval(200, Interval.UnitOfMeasure.Milliseconds) }, Scope(NewFile("a.txt")));
            // Elapsed time can only reach or exceed the interval. The log shows the value followed
            // by the unit's name.
            Assert.True(watch.ElapsedMilliseconds >= 200);
            Assert.Contains("Pausing for 200 Milliseconds", Log);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CompressAttachmentFolder_ThenExpand(bool move)
        {
            // Three files sit in an attachment folder outside in; only the two .txt files match
            // the filter.
            var folder = Path.Combine(_root, "att");
            Directory.CreateDirectory(folder);
            foreach (var name in new[] { "a.txt", "b.txt", "c.log" })
                File.WriteAllText(Path.Combine(folder, name), name);
            // The zip path takes the handled file's name, so z.txt leads to <in>/z.zip, which
            // Expand then reads through a scope of its own.
            var compress = new Compress.Compress { Path = "{{ base_path }}/{{ path | filenamewithoutextension }}.zip", Mode = move ? Compress.Compress.CopyMode.Move : Compress.Compress.CopyMode.Copy };
            compress.Children.Add(P(new FolderAttachment.FolderAttachment { Folder = folder, FilesToMatch = "*.txt" }));
            var scope = Scope(NewFile("z.txt"));

            Runner.Run(compress, scope);
            Runner.Run(new Expand.Expand { DestinationFolder = "{{ base_path }}/unzipped" }, Scope(Path.Combine(_in, "z.zip")));

            var unzipped = Path.Combine(_in, "unzipped");
            Assert.Equal(new[] { "a.txt", "b.txt" }, Directory.GetFiles(unzipped).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("b.txt", File.ReadAllText(Path.Combine(unzipped, "b.txt")));
            // Copy mode leaves the folder whole, while Move takes the two archived files out of
            // it, leaving only c.log.
            Assert.Equal(move ? new[] { "c.log" } : new[] { "a.txt", "b.txt", "c.log" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            // Running Compress again with the same scope meets the zip from the first run, in both
            // modes.
            Assert.Contains("cannot overwrite existing file", Record.Exception(() => Runner.Run(compress, scope)).Message);
        }

        [Theory]
        [InlineData("a.pdf", "then\ndecision\n")]
        [InlineData("a.PDF.txt", "else\n")]
        public void IfAndDecision_ChooseByRules(string file, string written)
        {
            var rules = new Rules();
            // iends_with matches a.pdf. a.PDF.txt ends in .txt, so the rule fails for it whatever
            // the case.
            rules.Conditions.Add(new Rule { Variable = "relative_path", Operator = "iends_with", Value = ".pdf" });
            var ifAction = new If.If { Rules = rules };
            // The If's first child runs when the rules hold and its second when they don't. Write
            // appends, so one Out shows what both the If and the Decision wrote.
            foreach (var text in new[] { "then", "else" })
            {
                var branch = new ActionList.ActionList();
                branch.Children.Add(P(Write(text)));
                ifAction.Children.Add(P(branch));
            }
            // The Decision gets its own copy of the rules and runs its child only on a match.
            var decision = new Decision.Decision { Rules = rules.Clone() };
            decision.Children.Add(P(Write("decision")));
            var scope = Scope(NewFile(file));

            Runner.Run(ifAction, scope);
            Runner.Run(decision, scope);

            Assert.Equal(written, Out);
            // success ends up true only where the rule matched, so on every row except the else
            // one.
            Assert.Equal(written != "else\n", scope.GetValue("success"));
        }

        // A child fails by throwing, or by setting "success" to false as a Decision does.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Failover_RunsTheNextChildAfterAFailingOne(bool throws)
        {
            var failover = new Failover.Failover();
            var rules = new Rules();
            rules.Conditions.Add(new Rule { Variable = "path", Operator = "ends_with", Value = ".pdf" });
            // The first child fails either way: by exit code 1, or by the rule failing on a.txt.
            failover.Children.Add(P(throws ? new RunProgram.RunProgram { Program = "/bin/false", CheckReturnValue = RunProgram.CheckReturnValue.ThrowOnError } : (ITreeObject)new Decision.Decision { Rules = rules }));
            failover.Children.Add(P(Write("second")));
            failover.Children.Add(P(Write("third")));

            Runner.Run(failover, Scope(NewFile("a.txt")));

            // Failover stops at the first child that succeeds, so third is never written.
            Assert.Equal("second\n", Out);
            // The exception is logged only when the failing child threw.
            Assert.Equal(throws, Log.Contains("Error: Caught exception: 'Application exited with exit code 1' while running actions, failing over."));
        }

        /// <summary>
        /// ThrowOnError throws on a nonzero exit, ThrowOnSuccess throws on exit 0, and Continue
        /// never throws.
        /// </summary>
        [Theory]
        [InlineData("/bin/true", RunProgram.CheckReturnValue.ThrowOnError, false)]
        [InlineData("/bin/false", RunProgram.CheckReturnValue.ThrowOnError, true)]
        [InlineData("/bin/true", RunProgram.CheckReturnValue.ThrowOnSuccess, true)]
        [InlineData("/bin/false", RunProgram.CheckReturnValue.Continue, false)]
        public void RunProgram_ChecksTheReturnValue(string program, RunProgram.CheckReturnValue check, bool throws)
        {
            var run = new RunProgram.RunProgram { Program = program, CheckReturnValue = check };
            Assert.Equal(throws, Record.Exception(() => Runner.Run(run, Scope(NewFile("a.txt")))) != null);
        }

        [Fact]
        public void RunProgram_PassesMergedParameters_AndShowsReadableReturnValueNames()
        {
            var run = new RunProgram.RunProgram { Program = "/bin/sh", Parameters = "-c \"echo {{ relative_path }} > '{{ base_path }}/out.txt'\"" };
            Runner.Run(run, Scope(NewFile("a.txt")));
            Assert.Equal("a.txt\n", Out);

            // The property's converter maps each enum value to spaced words and back.
            var converter = TypeDescriptor.GetProperties(run)["CheckReturnValue"].Converter;
            Assert.Equal("Throw on error", converter.ConvertToString(RunProgram.CheckReturnValue.ThrowOnError));
            Assert.Equal(RunProgram.CheckReturnValue.ThrowOnSuccess, converter.ConvertFromString("Throw on success"));
        }

        [Fact]
        public void ResizeImage_KeepsTheAspectRatio()
        {
            var path = Path.Combine(_in, "a.png");
            // A 400 by 200 image, saved as PNG so the content matches its extension.
            using (var bitmap = new Bitmap(400, 200))
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);

            // Only Width is given, so the height follows the ratio: 200 × 100 / 400 = 50. With no
            // DestinationPath set, the result goes to a thumbnails folder beside the image under
            // the same name.
            Runner.Run(new ResizeImage.ResizeImage { Width = 100 }, Scope(path));

            using (var resized = Image.FromFile(Path.Combine(_in, "thumbnails", "a.png")))
                Assert.Equal(new Size(100, 50), resized.Size);
        }

        /// <summary>
        /// Each row builds one action with a single bad or missing setting and checks the error
        /// raised when it runs.
        /// </summary>
        [Theory]
        [InlineData("copy-blank-folder", "Destination Folder has no filename")]
        [InlineData("move-relative-folder", "must be rooted")]
        [InlineData("write-no-output", "You must specify an output file")]
        [InlineData("resize-zero", "cannot both be zero")]
        [InlineData("resize-bad-extension", "Unrecognised image file extension: .txt")]
        [InlineData("run-missing-program", "Program does not exist")]
        [InlineData("if-one-child", "exactly two children")]
        public void SettingsErrors_StopTheAction(string kind, string error)
        {
            // Built on every row but used only by the last one, where the If has one child instead
            // of two.
            var ifAction = new If.If();
            ifAction.Children.Add(P(new ActionList.ActionList()));
            IAction action = kind == "copy-blank-folder" ? new CopyFile.CopyFile()
                : kind == "move-relative-folder" ? new MoveFile.MoveFile { DestinationFolder = "out" }
                : kind == "write-no-output" ? new WriteTextFile()
                : kind == "resize-zero" ? new ResizeImage.ResizeImage { Width = 0 }
                : kind == "resize-bad-extension" ? new ResizeImage.ResizeImage { DestinationPath = "{{ path }}" }
                : kind == "run-missing-program" ? new RunProgram.RunProgram { Program = "/no/such/program" }
                : (IAction)ifAction;
            Assert.Contains(error, Record.Exception(() => Runner.Run(action, Scope(NewFile("a.txt")))).Message);
        }
    }
}
