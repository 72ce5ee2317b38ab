/*
 * Shows a tray icon with a Show item and an Exit item. Show starts "Folder Agent.exe" from the
 * directory this program runs from. Exit calls Application.Exit, which makes the Application.Run
 * call in Program return and lets shutdown go on. Dispose releases the icon, then the container it
 * was added to.
 */
namespace Folder_Agent_Service
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using Properties;

    public sealed class ServiceNotifyIcon : IDisposable
    {
        private readonly IContainer _components;
        private readonly NotifyIcon _notifyIcon;

        public ServiceNotifyIcon()
        {
            _components = new Container();

            MenuItem exitMenuItem;
            MenuItem showMenuItem;

            // Index sets menu order, Show at 0 and Exit at 1, matching the array order below.
            exitMenuItem = new MenuItem { Index = 1, Text = "E&xit" };
            exitMenuItem.Click += OnExitMenu;

            showMenuItem = new MenuItem { Index = 0, Text = "&Show" };
            showMenuItem.Click += OnShowMenu;

            _notifyIcon = new NotifyIcon(_components)
            {
                Icon = Resources.Folder_Agent_Icon,
                ContextMenu = new ContextMenu(new[] { showMenuItem, exitMenuItem }),
                Text = "Folder Agent Service",
                Visible = true
            };
        }

        private void OnShowMenu(Object sender, EventArgs e)
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            // Disposing the Process object after Start only frees its handle; the started program
            // keeps running.
            using var process = new Process { StartInfo = { FileName = Path.Combine(path, "Folder Agent.exe") } };

            process.Start();
        }

        private void OnExitMenu(Object sender, EventArgs e)
        {
            Application.Exit();
        }

        #region IDisposable Members

        public void Dispose()
        {
            _notifyIcon.Dispose();
            _components.Dispose();
        }

        #endregion
    }
}
