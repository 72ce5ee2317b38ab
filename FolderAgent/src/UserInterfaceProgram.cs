/*
 * Entry point of the Folder Agent UI program, which first handles the service-control switches
 * --shutdown, --uninstall and --start and exits after any of them. Otherwise it hands off to
 * ElevationManager when the service is installed but the process is not admin, then parses options
 * and shows the main window. In single-instance mode a named mutex picks the one process that runs
 * the UI, and a later process signals that one through a wake-up event and exits.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using SDK;
using FolderAgentCore;
using FolderAgentCore.UI;

namespace Folder_Agent
{
    static class UserInterfaceProgram
    {
        /// <summary>
        /// The Local\ prefix scopes the mutex to the current logon session, so instances in other
        /// sessions do not block each other.
        /// </summary>
        private const string MutexName = @"Local\com.alrinix.folderagent";

        [STAThread]
        public static void Main(string[] args)
        {
            // Only args[0] is checked, and a failure in any switch is shown in a message box
            // before exiting.
            try
            {
                if (args.Length > 0 && args[0] == "--shutdown")
                {
                    ShutdownService();
                    return;
                }

                if (args.Length > 0 && args[0] == "--uninstall")
                {
                    UninstallService();
                    return;
                }

                if (args.Length > 0 && args[0] == "--start")
                {
                    // With no service installed, --start does nothing and exits.
                    if (WindowsServiceInstaller.IsServiceInstalled())
                    {
                        ServiceStatusManagerFactory.GetServiceStatusManager().Start();
                    }

                    return;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, @"Folder Agent", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            if (WindowsServiceInstaller.IsServiceInstalled() && !ElevationManager.IsRunAsAdmin())
            {
                ElevationManager.Elevate("");
                return;
            }

            try
            {
                CommandLineOptions.ProcessCommandLineOptions(args);
                Start();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), "Error: Unable to start Folder Agent", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private static void Start()
        {
            if (CommandLineOptions.SingleInstance)
            {
                bool createdNew;
                // The mutex is initially owned when newly created, and the using block holds it
                // until RunApplication returns.
                using (new Mutex(true, MutexName, out createdNew))
                {
                    if (createdNew)
                    {
                        RunApplication();
                        return;
                    }

                    // This process lost the mutex, so it signals the running instance and exits.
                    WakeUpOtherInstance();
                }

                return;
            }
            
            RunApplication();
        }

        private static void RunApplication()
        {
            Application.EnableVisualStyles();
            Paths.CreateConfigDirectoryPathIfDoesntExist();
            MainWindow mainWindow = new MainWindow();
            // The wake-up listener runs only while Application.Run shows the window.
            WakeUpThread wakeMeUp = new WakeUpThread(mainWindow);
            wakeMeUp.Start();
            Application.Run(mainWindow);
            wakeMeUp.Stop();
        }

        private static void WakeUpOtherInstance()
        {
            using (var wakeUpEvent = new WakeUpEvent())
            {
                wakeUpEvent.Set();
            }
        }
        
        private static void UninstallService()
        {
            // The service is stopped before it is uninstalled.
            ShutdownService();

            if (WindowsServiceInstaller.IsServiceInstalled())
            {
                WindowsServiceInstaller.Uninstall();
            }
        }

        private static void ShutdownService()
        {
            IServiceStatus serviceStatus = ServiceStatusManagerFactory.GetServiceStatusManager();
            serviceStatus.Stop();
            serviceStatus.WaitForStopped(10000);
        }
    }
}
