using SDK;

namespace FolderAgentCore
{
    public static class ServiceStatusManagerFactory
    {
        /// <summary>
        /// The Windows service when it is installed, otherwise the tray program.
        /// </summary>
        public static IServiceStatus GetServiceStatusManager()
        {
            if (WindowsServiceInstaller.IsServiceInstalled())
                return new WindowsServiceStatus();
            return new ForegroundServiceStatus();
        }
    }
}
