using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using SDK;

namespace FolderAgentCore.UI
{
    /// <summary>
    /// Receives log text from the service over a named pipe and forwards each read to the main
    /// window, until Stop is called.
    /// </summary>
    public class LoggingThread
    {
        private readonly MainWindow _mainForm;
        private readonly AutoResetEvent _stopEvent = new AutoResetEvent(false);
        private volatile bool _continue = true;

        public LoggingThread(MainWindow mainForm)
        {
            _mainForm = mainForm;
            // A foreground thread keeps the process alive until Stop ends the loop.
            Thread serverThread = new Thread(ThreadProc) {IsBackground = false};
            serverThread.Start();
        }

        private void ThreadProc()
        {
            // Each pass creates a fresh single-instance pipe, so after a writer disconnects or any
            // error occurs a new writer can connect. A failure is logged once and the next pass
            // waits a second.
            string lastError = null;
            while (_continue)
            {
                // (1) Try to connect to the log-writer.
                try
                {
                    using (NamedPipeServerStream namedPipeServer = new NamedPipeServerStream("com.folderagent.com.logging", PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
                    {
                        // (2) Wait until the log-writer connects and writes to the log pipe.
                        ConnectToPipeAndRead(namedPipeServer);
                    }
                }
                catch (System.Exception e)
                {
                    if (e.Message != lastError)
                        Logger.LogMessage("The log view can't receive log messages: " + e.Message, true);
                    lastError = e.Message;
                    _stopEvent.WaitOne(1000);
                }
            }
        }

        /// <summary>
        /// Waits for a client or for Stop, whichever comes first; Stop returns without reading.
        /// </summary>
        private void ConnectToPipeAndRead(NamedPipeServerStream namedPipeServer)
        {
            // ReSharper disable AssignNullToNotNullAttribute
            var connectAsyncResult = namedPipeServer.BeginWaitForConnection(null, null);
            // ReSharper restore AssignNullToNotNullAttribute

            if (WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, connectAsyncResult.AsyncWaitHandle}) == 0)
            {
                return;
            }

            namedPipeServer.EndWaitForConnection(connectAsyncResult);

            ReadFromPipe(namedPipeServer);
        }

        /// <summary>
        /// Each read of up to 1024 bytes is decoded and logged on its own, so a multi-byte UTF-8
        /// character split across reads decodes wrongly.
        /// </summary>
        private void ReadFromPipe(Stream serverStream)
        {
            byte[] buffer = new byte[1024];
            while (_continue)
            {
                var asyncResult = serverStream.BeginRead(buffer, 0, 1024, null, null);
                // Index 0 is the stop event; WaitAny reports the lowest signalled index, so Stop
                // wins over a read that completes at the same time.
                if (WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, asyncResult.AsyncWaitHandle }) == 0)
                {
                    return;
                }
                int bytesRead = serverStream.EndRead(asyncResult);
                if (bytesRead == 0)  // PipeStream.Read normalizes Broken Pipe [number 109] to zero.
                {
                    return;   // All writers have disconnected.
                }
                string fromPipe = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                _mainForm.LogMessage(fromPipe);
            }
        }

        /// <summary>
        /// The flag ends the outer loop; the event wakes any pending wait. Both are needed, as the
        /// flag alone is not checked while blocked.
        /// </summary>
        public void Stop()
        {
            _continue = false;
            _stopEvent.Set();
        }
    }
}
