using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace SDK
{
    /// <summary>
    /// Writes a line to the log file in the config folder and to the pipe that the main window's
    /// LoggingThread reads. Never throws into the caller.
    /// </summary>
    public static class Logger
    {
        private static readonly object Lock = new object();

        public static string LogFilePath
        {
            get { return Path.Combine(Paths.ConfigDirectoryPath, "log.txt"); }
        }

        public static void LogMessage(string message, bool error = false)
        {
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}{3}", DateTime.Now, error ? "Error: " : "", message, Environment.NewLine);
            lock (Lock)
            {
                try
                {
                    Paths.CreateConfigDirectoryPathIfDoesntExist();
                    File.AppendAllText(LogFilePath, line);
                }
                catch (Exception)
                {
                }
                try
                {
                    using (var pipe = new NamedPipeClientStream(".", "com.folderagent.com.logging", PipeDirection.Out))
                    {
                        pipe.Connect(50);
                        var bytes = Encoding.UTF8.GetBytes(line);
                        pipe.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception)
                {
                    // No main window is listening.
                }
            }
        }
    }
}
