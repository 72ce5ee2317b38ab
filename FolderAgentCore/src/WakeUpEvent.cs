/*
 * Lets another process bring this application's window back from the system tray. A background
 * thread waits on a named cross-process wake-up event and restores the form each time that event
 * is signalled. Start launches the thread, and Stop signals a local stop event that ends the wait
 * loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using SDK;

namespace FolderAgentCore
{
    public class WakeUpEvent : CrossProcessEvent
    {
        public WakeUpEvent() : base("com.folderagent.events.wakeup")
        {
        }
    }

    public class WakeUpThread
    {
        private readonly Form _form;
        private readonly Thread _thread;
        private readonly AutoResetEvent _threadStopEvent = new AutoResetEvent(false);

        public WakeUpThread(Form form)
        {
            _form = form;
            _thread = new Thread(ThreadProc) { IsBackground = true };
        }

        private void ThreadProc()
        {
            try
            {
                using (var raiseEvent = new WakeUpEvent())
                {
                    WaitHandle[] handles = { _threadStopEvent, raiseEvent };
                    // WaitAny returns the index of the signalled handle: 0, the stop event, ends
                    // the loop, while 1, the wake-up event, restores the form and waits again.
                    while (WaitHandle.WaitAny(handles) != 0)
                        Restore();
                }
            }
            catch (ThreadInterruptedException)
            {
                // normal exit
            }
            catch (Exception ex)
            {
                Logger.LogMessage("Unexpected exception in WakeUpThread " + ex, true);
            }
        }

        public void Start()
        {
            _thread.Start();
        }

        public void Stop()
        {
            _threadStopEvent.Set();
        }

        private void Restore()
        {
            if (_form.InvokeRequired)
            {
                // Restore is first reached on the waiting thread, so it queues itself on the
                // form's UI thread; BeginInvoke does not block the wait loop.
                _form.BeginInvoke(new MethodInvoker(Restore));
            }
            else
            {
                // bring back from system tray and show in task bar
                _form.WindowState = FormWindowState.Normal;
                _form.ShowInTaskbar = true;
                _form.Activate();
            }
        }
    }
}
