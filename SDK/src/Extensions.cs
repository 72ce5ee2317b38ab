using System;
using System.IO;
using System.Threading;

namespace SDK
{
    public static class Extensions
    {
        /// <summary>
        /// Runs the action while holding the mutex.
        /// </summary>
        public static void WaitDoRelease(this Mutex mutex, Action action)
        {
            try
            {
                mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // The mutex is ours now all the same.
            }
            try
            {
                action();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// The file's last write time as it is on disk now, not as it was when the FileInfo was made.
        /// </summary>
        public static DateTime ExtendedLastWriteTimeUtc(this FileInfo fileInfo)
        {
            fileInfo.Refresh();
            return fileInfo.LastWriteTimeUtc;
        }

        public static DateTime ExtendedCreationTimeUtc(this FileInfo fileInfo)
        {
            fileInfo.Refresh();
            return fileInfo.CreationTimeUtc;
        }
    }
}
