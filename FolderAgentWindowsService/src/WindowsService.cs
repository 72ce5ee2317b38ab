/*
 * Runs the folder agent as a Windows service: Main hands it to the service controller, OnStart
 * creates an ApplicationThread, and OnStop stops that same instance.
 */
using System.ServiceProcess;
using FolderAgentCore;

namespace Folder_Agent_Windows_Service
{
    public class WindowsService : ServiceBase
    {
        private ApplicationThread _thread;

        public WindowsService()
        {
            ServiceName = "Folder Agent";
            CanShutdown = true;
            // Pause and continue requests are refused by the service controller.
            CanPauseAndContinue = false;
            CanStop = true;
        }

        protected override void OnStart(string[] args)
        {
            _thread = new ApplicationThread();
        }

        protected override void OnStop()
        {
            _thread.Stop();
        }
    }

    static class WindowsServiceProgram
    {
        static void Main()
        {
            // Blocks until the service stops, and works only when the Service Control Manager
            // launches the process.
            ServiceBase.Run(new WindowsService());                
        }
    }
}
