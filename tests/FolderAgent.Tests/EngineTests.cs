/*
 * Runs the whole engine from a saved configuration. It writes two monitors and an SMTP host option
 * into a temporary config folder and starts ApplicationThread. It then checks that a file dropped
 * in the watched folder is logged with the option merged in, and that nothing more is logged after
 * Stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FolderAgentCore;
using SDK;
using Xunit;

namespace FolderAgent.Tests
{
    public class EngineTests
    {
        [Fact]
        public void ApplicationThreadRunsSavedMonitorsWithOptionsUntilStopped()
        {
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var folder = Directory.CreateDirectory(Path.Combine(root, "in")).FullName;
            // Paths.ConfigDirectoryPath is global, so both Save and ApplicationThread use this
            // fresh folder.
            Paths.ConfigDirectoryPath = Path.Combine(root, "config");
            ProxyTreeObject Monitor(string path) => new ProxyTreeObject(new FolderMonitor.FolderMonitor
            {
                Folder = path,
                Children = { new ProxyTreeObject(new LogMessage.LogMessage { Message = "{{ smtphost }} {{ path | filename }}" }) }
            });
            // The monitor on a missing folder waits in Start; the other must run all the same.
            new Configuration
            {
                Monitors = new List<ProxyTreeObject> { Monitor(Path.Combine(root, "missing")), Monitor(folder) },
                Options = { SMTPHost = "mail.example.test" }
            }.Save();

            // Building the thread is enough to load the saved monitors and start them; the test
            // makes no separate start call.
            var thread = new ApplicationThread();
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            // SpinUntil polls for up to 10 seconds until the log holds both the option value and
            // the file name.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Logger.LogFilePath) && File.ReadAllText(Logger.LogFilePath).Contains("mail.example.test a.txt"), 10000));

            thread.Stop();
            File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
            // The one-second pause gives a monitor that is still running time to log b.txt, so the
            // check that follows is meaningful.
            Thread.Sleep(1000);
            Assert.DoesNotContain("b.txt", File.ReadAllText(Logger.LogFilePath));
        }
    }
}
