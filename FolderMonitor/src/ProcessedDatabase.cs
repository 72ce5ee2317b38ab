using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FolderMonitor
{
    /// <summary>
    /// The files a monitor has processed, each with the time (ticks) it had when processed. The
    /// database file holds one line "ticks&lt;TAB&gt;path" per processed file; a later line for the same
    /// path replaces an earlier one. The watcher thread and the user interface both use it, so
    /// every member takes the lock.
    /// </summary>
    public class ProcessedDatabase
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, long> _files = new Dictionary<string, long>();

        /// <summary>
        /// Reads the database file; a missing file is an empty database.
        /// </summary>
        public void Load(string path)
        {
            lock (_lock)
            {
                _files.Clear();
                if (!File.Exists(path))
                    return;
                foreach (var line in File.ReadLines(path))
                {
                    var parts = line.Split(new[] { '\t' }, 2);
                    long ticks;
                    if (parts.Length == 2 && long.TryParse(parts[0], out ticks))
                        _files[parts[1]] = ticks;
                }
            }
        }

        /// <summary>
        /// Forgets the files that no longer exist and rewrites the database file.
        /// </summary>
        public void Purge(string path)
        {
            lock (_lock)
            {
                foreach (var file in _files.Keys.Where(file => !File.Exists(file)).ToList())
                    _files.Remove(file);
                File.WriteAllLines(path, _files.Select(pair => Format(pair.Value, pair.Key)));
            }
        }

        /// <summary>
        /// True when the file was never processed or its time differs from the one recorded.
        /// </summary>
        public bool IsNewOrUpdated(long ticks, string path)
        {
            lock (_lock)
            {
                long recorded;
                return !_files.TryGetValue(path, out recorded) || recorded != ticks;
            }
        }

        public bool IsNew(string path)
        {
            lock (_lock)
            {
                return !_files.ContainsKey(path);
            }
        }

        /// <summary>
        /// Records the file and appends its line to the database file through the writer.
        /// </summary>
        public void Add(long ticks, string path, TextWriter writer)
        {
            lock (_lock)
            {
                _files[path] = ticks;
                writer.WriteLine(Format(ticks, path));
            }
        }

        private static string Format(long ticks, string path)
        {
            return ticks + "\t" + path;
        }
    }
}
