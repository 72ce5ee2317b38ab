using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cane;
using SDK;
using SDK.Events;

namespace FolderAgentCore
{
    /// <summary>
    /// Runs the monitors saved in the config file, from creation until Stop, for the tray program
    /// and the Windows service.
    /// </summary>
    public class ApplicationThread
    {
        // Time a monitor gets to stop by itself before its thread is interrupted.
        private const int StopTimeout = 5000;

        private readonly CancelStartupEvent _cancelStartupEvent = new CancelStartupEvent();
        private readonly Mutex _mutex = new Mutex();
        private readonly List<IMonitor> _monitors;
        private readonly List<Thread> _startThreads;

        public ApplicationThread()
        {
            _cancelStartupEvent.Reset();
            var configuration = Configuration.Load();
            var context = new Context();
            configuration.Options.AddTo(context);
            _monitors = configuration.Monitors.Select(proxy => proxy.Child as IMonitor).Where(monitor => monitor != null).ToList();

            // A monitor waits in Start while its folder is missing, so each starts on a thread of
            // its own: the others go on and the caller reaches its message loop.
            Logger.LogMessage($"Starting {_monitors.Count} monitor(s).");
            _startThreads = _monitors.Select(monitor => new Thread(() => StartMonitor(monitor, context)) { IsBackground = true }).ToList();
            _startThreads.ForEach(thread => thread.Start());
            using (var startedEvent = new ServiceStartedEvent())
                startedEvent.Set();
        }

        private void StartMonitor(IMonitor monitor, IContext context)
        {
            try
            {
                monitor.Start(_mutex, context);
            }
            catch (Exception e)
            {
                Logger.LogMessage($"Unable to start {((ITreeObject)monitor).Title}: {e.Messages()}", true);
            }
        }

        public void Stop()
        {
            Logger.LogMessage("Stopping service.");
            // Monitors still waiting for their folder give up.
            _cancelStartupEvent.Set();
            _startThreads.ForEach(thread => thread.Join());
            foreach (var monitor in _monitors)
                StopMonitor(monitor);
            using (var stoppedEvent = new ServiceStoppedEvent())
                stoppedEvent.Set();
            Logger.LogMessage("Service stopped.");
        }

        /// <summary>
        /// IMonitor.Stop waits for the monitor's thread, which may be inside an action, so it runs
        /// on a thread of its own and the monitor is interrupted when it takes too long.
        /// </summary>
        private static void StopMonitor(IMonitor monitor)
        {
            var stopThread = new Thread(() =>
            {
                try
                {
                    monitor.Stop();
                }
                catch (Exception e)
                {
                    Logger.LogMessage($"Unable to stop {((ITreeObject)monitor).Title}: {e.Messages()}", true);
                }
            }) { IsBackground = true };
            stopThread.Start();
            if (stopThread.Join(StopTimeout))
                return;
            Logger.LogMessage($"{((ITreeObject)monitor).Title} did not stop in time, interrupting it.", true);
            monitor.Interrupt();
            stopThread.Join(StopTimeout);
        }
    }
}
