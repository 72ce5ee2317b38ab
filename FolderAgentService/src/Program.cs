/*
 * Runs the agent as a tray process only when the Windows service is not installed, and only one
 * instance at a time. Main quits at once if the service exists, then takes a named mutex whose
 * Global\ prefix makes it visible across all sessions. The first holder handles command-line
 * options and starts the tray icon, shutdown timer and worker thread, then blocks in the message
 * loop.
 */
namespace Folder_Agent_Service
{
    using FolderAgentCore;
    using SDK;
    using System;
    using System.Threading;
    using System.Windows.Forms;

    internal static class ServiceProgram
    {
        [STAThread]
        public static void Main(String[] args)
        {
            if (WindowsServiceInstaller.IsServiceInstalled())
            {
                return;
            }

            Boolean createdNew;

            // The using keeps the mutex held for the whole run; createdNew is false when another
            // process already created it.
            using (new Mutex(true, "Global\\com.alrinix.folderagent.foreground-service", out createdNew))
            {
                if (createdNew)
                {
                    CommandLineOptions.ProcessCommandLineOptions(args);
                    StartApplication();
                }
                else
                {
                    MessageBox.Show("An instance of Folder Agent Foreground Service is already running.");
                }
            }
        }

        private static void StartApplication()
        {
            ApplicationThread applicationThread;

            using (new ServiceNotifyIcon())
            using (new ShutdownForegroundServiceTimer())
            {
                applicationThread = new ApplicationThread();

                // Blocks on the message loop with no main form until Application.Exit is called
                // from the tray menu or on the shutdown event.
                Application.Run();

                // Runs after the message loop returns but before the timer and icon are disposed.
                applicationThread.Stop();
            }
        }
    }
}
