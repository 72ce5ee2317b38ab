/*
 * Keeps the main window's start/stop buttons in step with the service. A background thread waits
 * for the service's started and stopped events and passes true or false to EnableStartStopButtons.
 * StopMonitoring sets the stop event, which ends the loop. Because it is a background thread, it
 * does not keep the process alive.
 */
using System;
using System.Threading;
using SDK;

namespace FolderAgentCore.UI
{
    public class StatusMonitoringThread
    {
        private readonly MainWindow _mainForm;
        private readonly ServiceStoppedEvent _serviceStoppedEvent = new ServiceStoppedEvent();
        private readonly ServiceStartedEvent _serviceStartedEvent = new ServiceStartedEvent();
        private readonly AutoResetEvent _stopEvent = new AutoResetEvent(false);

        public StatusMonitoringThread(MainWindow mainForm)
        {
            _mainForm = mainForm;
            Thread serverThread = new Thread(ThreadProc) { IsBackground = true };
            serverThread.Start();
        }

        private void ThreadProc()
        {
            try
            {
                while (true)
                {
                    // WaitAny reports the lowest signalled index, so with this order a pending
                    // stop request wins over a state change.
                    var waitHandles = new WaitHandle[] { _stopEvent, _serviceStartedEvent, _serviceStoppedEvent };

                    int index = WaitHandle.WaitAny(waitHandles);

                    switch (index)
                    {
                        case 0:
                            {
                                return;
                            }
                        case 1:
                            {
                                _mainForm.EnableStartStopButtons(true);
                                continue;
                            }
                        case 2:
                            {
                                _mainForm.EnableStartStopButtons(false);
                                continue;
                            }
                    }
                }
            }
            catch (ThreadInterruptedException)
            {

            }
            catch (Exception exception)
            {
                // Any other exception ends the thread after it is logged, and monitoring is not
                // restarted.
                Logger.LogMessage("Unexpected exception in StatusMonitoringThread " + exception, true);
            }
        }

        public void StopMonitoring()
        {
            _stopEvent.Set();
        }
    }
}
