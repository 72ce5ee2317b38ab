/*
 * The main window: the monitors saved in the config file, with Add, Edit and Delete, the Options
 * that actions read, Start and Stop of the background service, and the log the service sends.
 * Every change is saved to the config file at once; the background service reads that file when
 * it starts, so a running service runs the new set after it is stopped and started again.
 */
namespace FolderAgentCore.UI
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using SDK;

	public sealed class MainWindow : Form
	{
		private readonly ListBox monitorsListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, DisplayMember = "Title" };
		private readonly TextBox logTextBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
		private readonly Label statusLabel = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
		private readonly Button startButton;
		private readonly Button stopButton;
		private Configuration _configuration;
		private LoggingThread _loggingThread;
		private StatusMonitoringThread _statusMonitoringThread;

		public MainWindow()
		{
			Font = SystemFonts.MessageBoxFont;
			Text = "Folder Agent";
			ClientSize = new Size(760, 520);
			StartPosition = FormStartPosition.CenterScreen;

			var buttonsPanel = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 112, FlowDirection = FlowDirection.TopDown, Padding = new Padding(4, 12, 4, 4) };
			buttonsPanel.Controls.Add(NewButton("Add...", OnAdd));
			buttonsPanel.Controls.Add(NewButton("Edit...", OnEdit));
			buttonsPanel.Controls.Add(NewButton("Delete", OnDelete));
			buttonsPanel.Controls.Add(NewButton("Options...", OnOptions));
			buttonsPanel.Controls.Add(startButton = NewButton("Start", OnStart));
			buttonsPanel.Controls.Add(stopButton = NewButton("Stop", OnStop));

			var splitContainer = new SplitContainer { Size = new Size(648, 496), Orientation = Orientation.Horizontal, SplitterDistance = 240, Dock = DockStyle.Fill };
			// Mono lays out a docked multiline TextBox in a GroupBox only 20 pixels high, so each
			// part has a label above it instead.
			splitContainer.Panel1.Controls.AddRange(new Control[] { monitorsListBox, new Label { Text = "Monitors", Dock = DockStyle.Top, Height = 20 } });
			splitContainer.Panel2.Controls.AddRange(new Control[] { logTextBox, new Label { Text = "Log", Dock = DockStyle.Top, Height = 20 } });

			// Docked from the last added inwards, so the split container fills what is left.
			Controls.Add(splitContainer);
			Controls.Add(buttonsPanel);
			Controls.Add(statusLabel);

			this.SetTextBasedOnVersion();
			statusLabel.Text = "Config file: " + Paths.GetConfigFilePath();
			_configuration = Configuration.Load();
			FillMonitors();
		}

		private static Button NewButton(string text, EventHandler onClick)
		{
			var button = new Button { Text = text, Width = 100, Height = 28 };
			button.Click += onClick;
			return button;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The threads call back through BeginInvoke, which needs the window's handle.
			EnableStartStopButtons(ServiceStatusManagerFactory.GetServiceStatusManager().IsServiceRunning());
			_loggingThread = new LoggingThread(this);
			_statusMonitoringThread = new StatusMonitoringThread(this);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.Cancel)
				return;
			// The logging thread is a foreground thread, so the program only ends once it stops.
			_loggingThread.Stop();
			_statusMonitoringThread.StopMonitoring();
		}

		/// <summary>
		/// Called by StatusMonitoringThread on its own thread.
		/// </summary>
		public void EnableStartStopButtons(bool running)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<bool>(EnableStartStopButtons), running);
				return;
			}
			startButton.Enabled = !running;
			stopButton.Enabled = running;
		}

		/// <summary>
		/// Called by LoggingThread on its own thread with text that ends in a line break.
		/// </summary>
		public void LogMessage(string message)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<string>(LogMessage), message);
				return;
			}
			logTextBox.AppendText(message);
		}

		private void FillMonitors()
		{
			monitorsListBox.Items.Clear();
			foreach (var monitor in _configuration.Monitors)
				monitorsListBox.Items.Add(monitor);
		}

		private void SaveConfiguration(int selectedIndex)
		{
			_configuration.Save();
			FillMonitors();
			monitorsListBox.SelectedIndex = Math.Min(selectedIndex, monitorsListBox.Items.Count - 1);
			statusLabel.Text = "Saved. A running service runs the changes once it is stopped and started again.";
		}

		private void OnAdd(object sender, EventArgs e)
		{
			ITreeObject monitor = new ObjectSelectorForm(TreeObjectChildType.Monitors).SelectObject(this);
			if (monitor == null)
				return;

			var initialisable = monitor as IInitialisableTreeObject;
			if (initialisable != null && !initialisable.Initialise(this))
				return;

			var checkForExistingFiles = monitor as ICheckForExistingFiles;
			if (checkForExistingFiles != null)
				checkForExistingFiles.CheckForExistingFiles();

			_configuration.Monitors.Add(new ProxyTreeObject(monitor));
			SaveConfiguration(_configuration.Monitors.Count - 1);
		}

		private void OnEdit(object sender, EventArgs e)
		{
			int index = monitorsListBox.SelectedIndex;
			if (index < 0)
				return;

			using (var form = new ConfigurationForm(_configuration.Monitors[index]))
			{
				if (form.ShowDialog(this) != DialogResult.OK)
					return;
				_configuration.Monitors[index] = new ProxyTreeObject(form.GetTreeView().Nodes[0].ToTreeObject());
			}
			SaveConfiguration(index);
		}

		private void OnDelete(object sender, EventArgs e)
		{
			int index = monitorsListBox.SelectedIndex;
			if (index < 0)
				return;

			ProxyTreeObject monitor = _configuration.Monitors[index];
			if (MessageBox.Show(this, "Delete the monitor '" + monitor.Title + "'?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			var deletable = monitor.Child as IDeletableDatabase;
			if (deletable != null)
				deletable.DeleteDatabase();

			_configuration.Monitors.RemoveAt(index);
			SaveConfiguration(index);
		}

		/// <summary>
		/// The grid edits a copy read from the file, so Cancel leaves the options as they were.
		/// </summary>
		private void OnOptions(object sender, EventArgs e)
		{
			Options options = Configuration.Load().Options;
			using (var form = new Form { Text = "Options", Font = Font, ClientSize = new Size(460, 420), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, MaximizeBox = false })
			{
				var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
				var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				form.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = options, ToolbarVisible = false });
				form.Controls.Add(new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6), Controls = { cancelButton, okButton } });
				form.AcceptButton = okButton;
				form.CancelButton = cancelButton;

				if (form.ShowDialog(this) != DialogResult.OK)
					return;
			}
			_configuration.Options = options;
			SaveConfiguration(monitorsListBox.SelectedIndex);
		}

		private void OnStart(object sender, EventArgs e)
		{
			try
			{
				ServiceStatusManagerFactory.GetServiceStatusManager().Start();
				EnableStartStopButtons(true);
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, exception.Messages(), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void OnStop(object sender, EventArgs e)
		{
			try
			{
				ServiceStatusManagerFactory.GetServiceStatusManager().Stop();
				EnableStartStopButtons(false);
			}
			catch (Exception exception)
			{
				MessageBox.Show(this, exception.Messages(), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
