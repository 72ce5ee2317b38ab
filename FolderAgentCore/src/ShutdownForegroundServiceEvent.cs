using System;
using System.Windows.Forms;
using SDK;

namespace FolderAgentCore
{
    /// <summary>
    /// Set by ForegroundServiceStatus.Stop to ask the tray program to exit.
    /// </summary>
    public class ShutdownForegroundServiceEvent : CrossProcessEvent
    {
        public ShutdownForegroundServiceEvent() : base("com.folderagent.events.shutdownforegroundservice")
        {
        }
    }

    /// <summary>
    /// Ends the message loop of the thread that created it once the shutdown event is set; the
    /// timer ticks on that thread, so Application.Exit is called there.
    /// </summary>
    public sealed class ShutdownForegroundServiceTimer : IDisposable
    {
        private readonly ShutdownForegroundServiceEvent _shutdownEvent = new ShutdownForegroundServiceEvent();
        private readonly Timer _timer = new Timer { Interval = 250 };

        public ShutdownForegroundServiceTimer()
        {
            _timer.Tick += (sender, e) =>
            {
                if (_shutdownEvent.IsSignalled())
                    Application.Exit();
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
            _shutdownEvent.Dispose();
        }
    }
}
