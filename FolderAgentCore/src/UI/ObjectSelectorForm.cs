/*
 * Offers every discovered tree object type that fits a child type, one tab per TabGroup, each tab
 * an ObjectListBox of sample instances. Double clicking an item or pressing OK picks it, and
 * SelectObject hands back a new instance of the picked type.
 */
namespace FolderAgentCore.UI
{
	using System;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using FolderAgentCore.Helpers;
	using SDK;
	using SDK.Attributes;

	public sealed class ObjectSelectorForm : Form
	{
		private readonly TabControl tabControl = new TabControl { Dock = DockStyle.Fill };

		public ObjectSelectorForm(TreeObjectChildType childType)
		{
			Font = SystemFonts.MessageBoxFont;
			Text = "Select an object to add";
			ClientSize = new Size(520, 420);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = MaximizeBox = false;

			var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttonsPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
			buttonsPanel.Controls.AddRange(new Control[] { cancelButton, okButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;

			// The TabControl sits straight on the form, because ObjectListBox looks for this form
			// from its grandparent.
			Controls.Add(tabControl);
			Controls.Add(buttonsPanel);

			Type required = childType.GetRequiredInterface();
			var groups =
				from type in ObjectDiscovery.TypeLookupDictionary.Values
				where required != null && required.IsAssignableFrom(type)
				let treeObject = (ITreeObject)Activator.CreateInstance(type)
				orderby treeObject.GetDisplayName()
				group treeObject by GetTabGroup(type) into g
				orderby g.Key
				select g;

			foreach (var group in groups)
			{
				var listBox = new ObjectListBox { Dock = DockStyle.Fill, IntegralHeight = false };
				listBox.Items.AddRange(group.Cast<object>().ToArray());
				listBox.SelectedIndex = 0;
				var tabPage = new TabPage(group.Key);
				tabPage.Controls.Add(listBox);
				tabControl.TabPages.Add(tabPage);
			}
		}

		private static string GetTabGroup(Type type)
		{
			var attribute = type.GetCustomAttributes(typeof(TabGroupAttribute), true).OfType<TabGroupAttribute>().FirstOrDefault();
			return attribute == null ? "Other" : attribute.TabGroup;
		}

		/// <summary>
		/// A new instance of the type picked on the current tab, or null when cancelled.
		/// </summary>
		public ITreeObject SelectObject(IWin32Window owner)
		{
			ITreeObject result = null;
			if (ShowDialog(owner) == DialogResult.OK && tabControl.SelectedTab != null)
			{
				var selected = ((ListBox)tabControl.SelectedTab.Controls[0]).SelectedItem;
				if (selected != null)
					result = (ITreeObject)Activator.CreateInstance(selected.GetType());
			}
			Dispose();
			return result;
		}
	}
}
