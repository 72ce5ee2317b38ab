/*
 * Covers the file-watching side of the program. It tests the file-name patterns that FolderMonitor
 * and FolderAttachment share, and the ProcessedDatabase that remembers handled files across
 * reloads. It also runs a live FolderMonitor on a temporary folder and checks the file list that
 * FolderAttachment returns. The live test points Paths.ConfigDirectoryPath at its own folder and
 * counts log lines to see how often the child action ran.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Cane;
using FolderMonitor;
using SDK;
using Xunit;

namespace FolderAgent.Tests
{
    // Paths.ConfigDirectoryPath is global: classes that set it should share this collection.
    [Collection("Paths")]
    public class MonitorTests
    {
        static string NewTempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "fa-monitor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Patterns are separated by commas and are matched against the file name only, ignoring
        /// case. report*.pdf accepts REPORT-1.PDF, *.txt rejects /in.txt/a.pdf, *.* accepts README,
        /// and a blank match list accepts everything. A pattern must cover the whole name, so *.txt
        /// rejects a.txt.bak and *.tmp does not ignore a.tmp.txt.
        /// </summary>
        [Theory]
        [InlineData("", "", "/in/a.txt", true, false)]
        [InlineData("*.txt, report*.pdf", "", "/in/REPORT-1.PDF", true, false)]
        [InlineData("*.txt", "", "/in/a.txt.bak", false, false)]
        [InlineData("*.txt", "", "/in.txt/a.pdf", false, false)]
        [InlineData("a?.doc", "", "/in/ab.doc", true, false)]
        [InlineData("*.*", "", "/in/README", true, false)]
        [InlineData(" ", "~*, *.tmp", "/in/~a.doc", true, true)]
        [InlineData("", "*.tmp", "/in/a.tmp.txt", true, false)]
        public void Patterns_MatchAndIgnoreByFileName(string match, string ignore, string path, bool matched, bool ignored)
        {
            // Both classes get the same lists and must agree on every case.
            var monitor = new FolderMonitor.FolderMonitor { FilesToMatch = match, FilesToIgnore = ignore };
            var attachment = new FolderAttachment.FolderAttachment { FilesToMatch = match, FilesToIgnore = ignore };
            Assert.Equal(matched, monitor.IsMatched(path));
            Assert.Equal(ignored, monitor.IsIgnored(path));
            Assert.Equal(matched, attachment.IsMatched(path));
            Assert.Equal(ignored, attachment.IsIgnored(path));
        }

        [Fact]
        public void ProcessedDatabase_NewUpdatedKeptAcrossReloadAndPurged()
        {
            var folder = NewTempFolder();
            var dbPath = Path.Combine(folder, "x.db");
            var kept = Path.Combine(folder, "kept.txt");
            var gone = Path.Combine(folder, "gone.txt");
            File.WriteAllText(kept, "");
            File.WriteAllText(gone, "");

            // Loading a database file that does not exist leaves it empty, so every path starts
            // out as new.
            var db = new ProcessedDatabase();
            db.Load(dbPath);
            Assert.True(db.IsNew(kept));
            Assert.True(db.IsNewOrUpdated(10, kept));
            // Add records entries through the caller's writer, opened here in append mode. The
            // file on disk is what the reload below reads. gone is recorded twice, first with 10
            // and then with 20.
            using (var writer = new StreamWriter(dbPath, true))
            {
                db.Add(10, kept, writer);
                db.Add(10, gone, writer);
                db.Add(20, gone, writer);
            }

            var restarted = new ProcessedDatabase();
            restarted.Load(dbPath);
            // After the reload, kept, which was recorded with 10, counts as updated for 11 but not
            // for 10. gone is current at 20, so its later entry is the one that holds.
            Assert.False(restarted.IsNew(kept));
            Assert.False(restarted.IsNewOrUpdated(10, kept));
            Assert.True(restarted.IsNewOrUpdated(11, kept));
            Assert.False(restarted.IsNewOrUpdated(20, gone));

            File.Delete(gone);
            // Purge drops the entries for files that no longer exist, both in memory and in the
            // file, as the reload after it shows; kept stays.
            restarted.Purge(dbPath);
            Assert.True(restarted.IsNew(gone));
            restarted.Load(dbPath);
            Assert.True(restarted.IsNew(gone));
            Assert.False(restarted.IsNewOrUpdated(10, kept));
        }

        [Fact]
        public void FolderMonitor_RunsChildrenOnceForEachNewOrChangedMatchingFile()
        {
            var root = NewTempFolder();
            Paths.ConfigDirectoryPath = Path.Combine(root, "config");
            var folder = Path.Combine(root, "in");
            Directory.CreateDirectory(folder);
            // Stability2 is set to 100 milliseconds to keep the test quick, and *.tmp files are to
            // be skipped.
            var monitor = new FolderMonitor.FolderMonitor
            {
                Folder = folder,
                FilesToIgnore = "*.tmp",
                Stability2 = new Interval(100, Interval.UnitOfMeasure.Milliseconds),
            };
            // is_new tells a file seen for the first time apart from a change to a known file, and
            // the log line records which one it was.
            monitor.Children.Add(new ProxyTreeObject(new LogMessage.LogMessage { Message = "done {{ path | filename }} {{ is_new }}" }));
            Func<string, int> count = text => File.Exists(Logger.LogFilePath) ? File.ReadLines(Logger.LogFilePath).Count(line => line.Contains(text)) : 0;
            // waitFor polls every 100 milliseconds up to 100 times, about ten seconds. On time-out
            // it returns quietly, leaving the failure to the assertions.
            Action<Func<bool>> waitFor = condition => { for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(100); };

            // Start takes a Mutex and a root Context. Stop in finally halts the monitor even when
            // an assertion fails.
            monitor.Start(new Mutex(), new Context());
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.txt"), "one");
                File.WriteAllText(Path.Combine(folder, "b.tmp"), "one");
                waitFor(() => count("done a.txt") > 0);
                // The extra second lets any duplicate run appear before the test counts exactly
                // one.
                Thread.Sleep(1000);
                Assert.Equal(1, count("done a.txt True"));
                Assert.Equal(0, count("done b.tmp"));

                // Appending changes the file, so the child runs again with is_new False.
                File.AppendAllText(Path.Combine(folder, "a.txt"), "two");
                waitFor(() => count("done a.txt False") > 0);
                Thread.Sleep(1000);
                Assert.Equal(1, count("done a.txt False"));
            }
            finally
            {
                monitor.Stop();
            }
        }

        [Fact]
        public void FolderAttachment_GivesExactlyTheMatchingFiles()
        {
            var folder = NewTempFolder();
            foreach (var name in new[] { "a.txt", "b.txt", "c.pdf", Path.Combine("sub", "d.txt") })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, name)));
                File.WriteAllText(Path.Combine(folder, name), name);
            }
            var attachment = new FolderAttachment.FolderAttachment { Folder = folder, FilesToMatch = "*.txt", FilesToIgnore = "b*" };

            // GetAttachments opens a stream for each file, and disposing the streams releases the
            // files.
            var details = attachment.GetAttachments(new Context()).ToList();
            details.ForEach(detail => detail.Stream.Dispose());

            // Only a.txt qualifies: b.txt is ignored by b*, c.pdf does not match, and sub/d.txt is
            // left out because the subfolder is not searched.
            Assert.Equal(new[] { Path.Combine(folder, "a.txt") }, details.Select(detail => detail.OriginalPath));
        }
    }
}
