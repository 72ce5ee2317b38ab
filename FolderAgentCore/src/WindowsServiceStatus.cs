/*
 * Checks and controls the Folder Agent Windows service in two ways. A ServiceController handles
 * status, start and stop, and the service's process, found by name, is used for waiting on exit
 * and forced termination. Each controller-based call opens a fresh controller and disposes of it
 * afterwards.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

namespace FolderAgentCore
{
    public interface IServiceStatus
    {
        bool IsServiceRunning();
        bool WaitForStopped(int timeout);
        void Start();
        void Stop();
        void Kill();
    }

    class WindowsServiceStatus : IServiceStatus
    {
        public bool IsServiceRunning()
        {
            using (var controller = GetServiceController())
                return controller.Status == ServiceControllerStatus.Running;
        }

        public bool WaitForStopped(int timeout)
        {
            var process = GetServiceProcess();
            // When no matching process exists, the service counts as already stopped, so this
            // returns true without waiting.
            return process == null || process.WaitForExit(timeout);
        }

        public void Start()
        {
            using (var controller = GetServiceController())
            {
                // Start acts only from Stopped, and Stop below only from Running; pending or
                // paused states are left unchanged.
                if (controller.Status != ServiceControllerStatus.Stopped)
                    return;
                controller.Start();
            }
        }

        public void Stop()
        {
            using (var controller = GetServiceController())
            {
                if (controller.Status != ServiceControllerStatus.Running)
                    return;
                controller.Stop();
            }
        }

        public void Kill()
        {
            var process = GetServiceProcess();
            if (process != null)
                process.Kill();
        }

        private static ServiceController GetServiceController()
        {
            return new ServiceController("Folder Agent");
        }

        private Process GetServiceProcess()
        {
            var processes = Process.GetProcesses();

            // Takes the first process whose name begins with the service's executable name,
            // ignoring case, and returns null if none is running.
            return processes.FirstOrDefault(
                process => process.ProcessName.StartsWith("Folder Agent Windows Service", StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
