/*
 * Detects, launches, signals and terminates a separately running service program. Detection
 * matches process names by a case-insensitive prefix, so each lookup scans every process on the
 * machine. Start runs the executable that sits beside the executing assembly. Stop only sets a
 * shutdown event and does not wait, so a caller can follow it with WaitForStopped and use Kill
 * when the timeout runs out.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FolderAgentCore
{
    internal class ForegroundServiceStatus : IServiceStatus
    {
        public bool IsServiceRunning()
        {
            var processes = Process.GetProcesses();
            return processes.Any(p => p.ProcessName.StartsWith("Folder Agent Service", StringComparison.InvariantCultureIgnoreCase));
        }

        public bool WaitForStopped(int timeout)
        {
            Process serviceProcess = GetServiceProcess();

            // When no process matches, the service counts as already stopped and true is returned
            // at once; otherwise this waits up to timeout milliseconds for the first match to
            // exit.
            return serviceProcess == null || serviceProcess.WaitForExit(timeout);
        }

        public void Start()
        {
            var executableDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
            var folderAgentServicePath = Path.Combine(executableDirectory, "Folder Agent Service.exe");
            var foregroundService = new Process { StartInfo = { FileName = folderAgentServicePath } };
            // Start returns false when no new process was started, and that case is turned into an
            // exception.
            if (!foregroundService.Start()) {
                throw new ApplicationException(string.Format("Unable to start program {0} with parameters {1}", foregroundService.StartInfo.FileName, foregroundService.StartInfo.Arguments));
            }
        }

        public void Stop()
        {
            using (var shutdownEvent = new ShutdownForegroundServiceEvent())
            {
                shutdownEvent.Set();
            }
        }

        public void Kill()
        {
            var process = GetServiceProcess();
            if (process != null)
            {
                process.Kill();
            }
        }

        private Process GetServiceProcess()
        {
            var processes = Process.GetProcesses();

            return processes.FirstOrDefault(process => process.ProcessName.StartsWith("Folder Agent Service", StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
