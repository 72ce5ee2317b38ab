/*
 * Watches a local folder and runs the child actions once for each file that matches the patterns
 * and is new or changed since it was last recorded. Start loads the processed database, waits for
 * the folder to exist, then starts a FileSystemEvent and a background thread. That thread lists
 * candidate files, waits until they are stable, and processes them while holding the shared mutex.
 * Each processed file is appended to the database file under Paths.ConfigDirectoryPath. Stop
 * clears _running, signals the event and joins the thread.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Cane;
using SDK;
using SDK.Attributes;
using SDK.Events;
using SDK.TypeEditors;

namespace FolderMonitor
{
    [Description("Monitor a local folder for new and changed files.")]
    [DisplayName("Folder Monitor")]
    [TabGroup("Monitors")]
    [ChildType(TreeObjectChildType.Required)]
    public partial class FolderMonitor : ITreeObject, IMonitor, IValidate, IInitialisableTreeObject, IMonitorWithBasePath, IDeletableDatabase, ICheckForExistingFiles, IHasID
    {
        /// <summary>
        /// In-memory record of processed paths and their ticks. It is loaded in Start, appended to
        /// by AddPathToDatabase and CheckForExistingFiles, and passed the database path to purge
        /// after deletions.
        /// </summary>
        private readonly ProcessedDatabase _processedDatabase = new ProcessedDatabase();

        [Category("Settings")]
        [XmlAttribute]
        [Editor(typeof(FolderTypeEditor), typeof(UITypeEditor))]
        [Description("The folder to monitor for new and changed files.")]
        public string Folder { get; set; }

        [Description("Monitor subfolders of the main folder.")]
        [Category("Settings")]
        [DisplayName("Recursive folder monitor")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool Recursive { get; set; }

        [Description("A comma separated list of file patterns to match.")]
        [XmlAttribute]
        [Category("Settings")]
        [DisplayName("File patterns to match")]
        public string FilesToMatch { get; set; }

        [Category("Settings")]
        [XmlAttribute]
        [Description("A comma separated list of file patterns to ignore.")]
        [DisplayName("File patterns to ignore")]
        public string FilesToIgnore { get; set; }

        [Category("Settings")]
        [Editor(typeof(IntervalTypeEditor), typeof(UITypeEditor))]
        [DisplayName("Stability")]
        [Description("Minimum time to wait after the last change to the file.")]
        [DefaultIntervalAttribute("100 Milliseconds")]
        public Interval Stability2 { get; set; }

        [Browsable(false)]
        public List<ProxyTreeObject> Children { get; set; }

        [Browsable(false)]
        public System.Drawing.Image Icon
        {
            get { return Properties.Resources.FolderMonitor; }
        }

        [Browsable(true)]
        [Category("Description")]
        [Description("Change the title to help document your project.")]
        [DefaultValue("Folder Monitor")]
        [XmlAttribute]
        public string Title { get; set; }

        private string _databasePath;

        /// <summary>
        /// Both getter and setter reduce the value to a file name, so it is always resolved against
        /// Paths.ConfigDirectoryPath; setting "C:\x\abc.db" stores "abc.db".
        /// </summary>
        [Browsable(false)]
        [XmlAttribute]
        public string DatabasePath { get { return Path.GetFileName(_databasePath); } set { _databasePath = Path.GetFileName(value); } }

        [Browsable(false)]
        [XmlAttribute]
        public Guid Guid { get; set; }

        public FolderMonitor()
        {
            Children = new List<ProxyTreeObject>();
            FilesToMatch = "";
            FilesToIgnore = "";
            Guid = Guid.NewGuid();
            // Each new instance gets a random database file name; a deserialised DatabasePath
            // attribute can overwrite it.
            CreateDatabasePath();
            Initialiser.InitialisePropertiesFromDefaultValues(this);
        }

        private Thread _watcherThread;
        private Mutex _mutex;
        /// <summary>
        /// Volatile because the watcher thread reads it while Stop and the thread's finally block
        /// write it.
        /// </summary>
        private volatile bool _running;
        private IContext _scope;
        private FileSystemEvent _fileSystemEvent;

        public void Start(Mutex mutex, IContext scope)
        {
            // A second Start while the thread runs is ignored.
            if (_running)
                return;
            _scope = scope;
            _watcherThread = new Thread(WatcherThreadProc) { IsBackground = true };
            _mutex = mutex;

            var processedDatabasePath = Path.Combine(Paths.ConfigDirectoryPath, DatabasePath);

            _processedDatabase.Load(processedDatabasePath);

            var cancelEvent = new CancelStartupEvent();
            // Blocks the caller, retrying once a second until the folder exists. If the cancel
            // event is signalled, it returns with _running still false and no thread started, so a
            // later Stop does nothing.
            while(!Directory.Exists(Folder))
            {
                Logger.LogMessage($"Unable to start monitoring, folder {Folder} does not exist, retrying in one second.", false);
                Thread.Sleep(1000);
                if(cancelEvent.IsSignalled())
                    return;
            }
            _fileSystemEvent = new FileSystemEvent(Folder, Recursive);
            _running = true;
            _watcherThread.Start();
            Logger.LogMessage($"Monitoring folder {Folder}.", false);
        }

        private void WatcherThreadProc()
        {
            try
            {

                _fileSystemEvent.Start();
                // Each pass rescans the whole folder rather than reading event details, so the
                // event only serves to wake the thread.
                while (_running)
                {
                    var filesToProcess = GetFilesToProcess();

                    if (filesToProcess.Count == 0)
                    {
                        // With no candidates, the thread sleeps until the next file system signal
                        // or Stop's Set.
                        _fileSystemEvent.WaitOne();
                    }
                    else
                    {
                        // Takes the largest age, which is the oldest candidate's time since its
                        // last write.
                        int lastUpdatedMilliseconds = (int)filesToProcess.Select(fi => (DateTime.UtcNow - fi.ExtendedLastWriteTimeUtc()).TotalMilliseconds).Max();

                        // For example, with a 100 ms stability and the oldest file written 30 ms
                        // ago, it waits 70 ms. A negative value means at least one file is already
                        // stable.
                        int timeToWait = Stability2.MillisecondsToWait() - lastUpdatedMilliseconds;

                        if (timeToWait > 0)
                        {
                            _fileSystemEvent.WaitOne(timeToWait);
                        }

                        // Files still not stable are skipped by IsStable and are found again on
                        // the next pass, because they are not yet in the database.
                        ProcessFiles(filesToProcess);
                    }

                    if (_fileSystemEvent.Deleted)
                    {
                        // The flag is cleared before purging so that a deletion signalled during
                        // the purge sets it again for the next pass.
                        _fileSystemEvent.Deleted = false;
                        _processedDatabase.Purge(Path.Combine(Paths.ConfigDirectoryPath, DatabasePath));
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (Exception e)
            {
                Logger.LogMessage("Unexpected exception in FolderMonitor.WatcherThreadProc" + e, true);
            }
            finally
            {
                // Reached on normal exit, on Interrupt or on any error, so a later Start can run
                // again.
                _running = false;
            }
        }

        public void Stop()
        {
            if (!_running)
                return;

            _running = false;
            // Wakes a thread blocked in WaitOne so it sees _running is false. Join then waits for
            // the current file to finish.
            _fileSystemEvent.Set();
            _watcherThread.Join();
        }

        public void Interrupt()
        {
            // Takes a local copy so the null and IsAlive checks and the Interrupt all act on the
            // same thread object. The resulting ThreadInterruptedException ends the loop quietly.
            var thread = _watcherThread;
            if (thread != null && thread.IsAlive)
                thread.Interrupt();
        }

        private void ProcessFiles(IEnumerable<FileInfo> files)
        {
            // The mutex is held for the whole batch. TakeWhile checks _running between files, so
            // Stop ends a batch after the current file.
            _mutex.WaitDoRelease(() =>
            {
                foreach (var file in files.Where(IsStable).TakeWhile(file => _running))
                {
                    ProcessFile(file);
                }
            });
        }

        private List<FileInfo> GetFilesToProcess()
        {
            // Files are ordered by write time, oldest first, so they are processed in the order
            // they were written.
            return Directory.EnumerateFiles(Folder, "*", Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Select(path => new FileInfo(path))
                .Where(fi => IsMatched(fi.FullName) && !IsIgnored(fi.FullName) && IsUpdated(fi))
                .OrderBy(fi => fi.ExtendedLastWriteTimeUtc())
                .ToList();
        }

        private bool IsStable(FileInfo fi)
        {
            return (DateTime.UtcNow - fi.ExtendedLastWriteTimeUtc()).TotalMilliseconds > Stability2.MillisecondsToWait();
        }

        public bool IsUpdated(FileInfo fi)
        {
            // Uses the later of write and creation time, so a file whose creation time is newer
            // than its write time still counts as changed.
            var ticks = Math.Max(fi.ExtendedLastWriteTimeUtc().Ticks, fi.ExtendedCreationTimeUtc().Ticks);
            return _processedDatabase.IsNewOrUpdated(ticks, fi.FullName);
        }

        public bool IsNew(FileInfo fi)
        {
            return _processedDatabase.IsNew(fi.FullName);
        }

        private void ProcessFile(FileInfo fi)
        {
            // Ticks are captured before the actions run, so the value recorded is the file's time
            // as found.
            var ticks = GetTicks(fi);
            try
            {
                // Rechecked under the mutex, because the database may have changed since the scan.
                if(!IsUpdated(fi))
                    return;
                var scope = new Context(_scope);
                scope.SetValue("path", fi.FullName);
                scope.SetValue("now", DateTime.Now);
                scope.SetValue("utcnow", DateTime.UtcNow);
                scope.SetValue("base_path", Folder);
                // Trailing separators are trimmed and one is added back for the separator itself.
                // For Folder "C:\data\" and file "C:\data\a\b.txt", this skips 8 characters and
                // leaves "a\b.txt".
                scope.SetValue("relative_path", fi.FullName.Substring(Folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1));
                scope.SetValue("is_new", IsNew(fi));
                // Shell attributes are read only if an action evaluates the Lazy.
                scope.SetValue("attributes", new Lazy<Dictionary<string, object>>(() => Shell.GetShellAttributesForFile(fi.FullName)));

                RunActions(scope);
            }
            catch (Exception e)
            {
                var message = $"Caught exception: '{e.Message}' while running actions.";
                Logger.LogMessage(message, true);
            }
            // The file is recorded even when the actions threw, so a failing file is not rerun on
            // every pass.
            AddPathToDatabase(ticks, fi);
        }

        private static long GetTicks(FileInfo fi)
        {
            var modified = fi.ExtendedLastWriteTimeUtc().Ticks;
            var created = fi.ExtendedCreationTimeUtc().Ticks;
            return Math.Max(modified, created);
        }

        public void AddPathToDatabase(long ticks, FileInfo fi)
        {
            // A file that an action moved or deleted is not recorded.
            if(File.Exists(fi.FullName))
            {
                using (var writer = new StreamWriter(Path.Combine(Paths.ConfigDirectoryPath, DatabasePath), true))
                    _processedDatabase.Add(ticks, fi.FullName, writer);
            }
        }

        public void RunActions(IContext scope)
        {
            try
            {
                // Children run in order. The first exception skips the remaining actions, and the
                // catch logs the message of that exception and of each inner exception in turn.
                foreach (var action in Children.Select(child => child.Child).OfType<IAction>())
                {
                    Runner.Run(action, scope);
                }
            }
            catch (Exception e)
            {
                for(Exception ex = e; ex != null; ex = ex.InnerException)
                {
                    Logger.LogMessage(ex.Message, true);
                }
            }
        }

        private void CreateDatabasePath()
        {
            DatabasePath = Guid.NewGuid() + ".db";
        }

        public bool Initialise(Form form)
        {
            var folderBrowserDialog = new FolderBrowserDialog { Description = "Select the folder you want to monitor for changes:" };
            // Cancelling returns false and leaves Folder, Title and the database name unchanged.
            if (folderBrowserDialog.ShowDialog(form) != DialogResult.OK) return false;
            Folder = folderBrowserDialog.SelectedPath;
            Title = $"Folder Monitor ({Folder})";
            CreateDatabasePath();
            return true;
        }

        public void CheckForExistingFiles()
        {
            // The emptiness check looks at top-level files only, even when Recursive is set.
            if (!Directory.Exists(Folder) || !Directory.EnumerateFiles(Folder).Any()) return;
            var message = $"The folder '{Folder}' contains existing files, would you like to consider those files as already processed?";
            if (MessageBox.Show(message, "Folder Agent", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;

            // Records every current matching, unprocessed file with its present ticks, so none of
            // them trigger actions later.
            using (var writer = new StreamWriter(Path.Combine(Paths.ConfigDirectoryPath, DatabasePath), true))
            {
                foreach (var file in GetFilesToProcess())
                {
                    _processedDatabase.Add(GetTicks(file), file.FullName, writer);
                }
            }
        }

        public string Validate()
        {
            if (!Directory.Exists(Folder))
                return "The Folder property in the Folder Monitor cannot be blank and must exist.";
            // Null means the settings are valid.
            return null;
        }

        public void DeleteDatabase()
        {
            // Only the file on disk is removed; this method leaves _processedDatabase as it is.
            File.Delete(Path.Combine(Paths.ConfigDirectoryPath, DatabasePath));
        }


    }
}
