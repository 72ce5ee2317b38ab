using System.Diagnostics;
using Microsoft.Win32;

namespace SDK
{
    /// <summary>
    /// The Windows service "Folder Agent", which runs the monitors in place of the tray program.
    /// </summary>
    public static class WindowsServiceInstaller
    {
        public const string ServiceName = "Folder Agent";

        /// <summary>
        /// Read from the service's registry key, which answers where no service control manager
        /// does.
        /// </summary>
        public static bool IsServiceInstalled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName))
            {
                return key != null;
            }
        }

        public static void Uninstall()
        {
            using (var process = Process.Start(new ProcessStartInfo("sc.exe", "delete \"" + ServiceName + "\"") { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit();
            }
        }
    }
}
