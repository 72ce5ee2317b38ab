using System.IO;
using System.Threading;

namespace FolderMonitor
{
    /// <summary>
    /// A wait handle that is set when a file or folder in the watched folder is created, changed,
    /// renamed or deleted. Each wait takes the signal, so a change made while nobody waits is kept
    /// for the next wait.
    /// </summary>
    public class FileSystemEvent
    {
        private readonly AutoResetEvent _event = new AutoResetEvent(false);
        private readonly FileSystemWatcher _watcher;
        private volatile bool _deleted;

        /// <summary>
        /// True once a file was deleted or renamed away; the waiter clears it when it has forgotten
        /// the file.
        /// </summary>
        public bool Deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }

        public FileSystemEvent(string folder, bool recursive)
        {
            _watcher = new FileSystemWatcher(folder)
            {
                IncludeSubdirectories = recursive,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.CreationTime
            };
            _watcher.Created += (sender, e) => Set();
            _watcher.Changed += (sender, e) => Set();
            _watcher.Deleted += (sender, e) => SetDeleted();
            _watcher.Renamed += (sender, e) => SetDeleted();
            // A lost event (buffer overflow) may hide any change, a deletion too, so the waiter looks again.
            _watcher.Error += (sender, e) => SetDeleted();
        }

        public void Start()
        {
            _watcher.EnableRaisingEvents = true;
        }

        public bool WaitOne()
        {
            return _event.WaitOne();
        }

        public bool WaitOne(int millisecondsTimeout)
        {
            return _event.WaitOne(millisecondsTimeout);
        }

        public void Set()
        {
            _event.Set();
        }

        private void SetDeleted()
        {
            _deleted = true;
            _event.Set();
        }
    }
}
