using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;

namespace FolderAgentCore
{
    /// <summary>
    /// Whether this program runs as administrator, and starting it again as one; the Windows service
    /// needs it to be started, stopped or removed.
    /// </summary>
    public static class ElevationManager
    {
        public static bool IsRunAsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Starts this program again as administrator; returns quietly when the user refuses.
        /// </summary>
        public static void Elevate(string arguments)
        {
            try
            {
                Process.Start(new ProcessStartInfo(Application.ExecutablePath, arguments) { UseShellExecute = true, Verb = "runas" });
            }
            catch (Win32Exception)
            {
            }
        }
    }
}
