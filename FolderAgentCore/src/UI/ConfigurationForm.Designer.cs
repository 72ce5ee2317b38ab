namespace FolderAgentCore.UI
{
	using System.Windows.Forms;

	partial class ConfigurationForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.buttonsPanel = new System.Windows.Forms.Panel();
			this.saveButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.borderPanel = new System.Windows.Forms.Panel();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.treeView = new System.Windows.Forms.TreeView();
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.toolbarTop = new System.Windows.Forms.ToolStripButton();
			this.toolbarUp = new System.Windows.Forms.ToolStripButton();
			this.toolbarDown = new System.Windows.Forms.ToolStripButton();
			this.toolbarBottom = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolbarCut = new System.Windows.Forms.ToolStripButton();
			this.toolbarCopy = new System.Windows.Forms.ToolStripButton();
			this.toolbarPaste = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolbarUndo = new System.Windows.Forms.ToolStripButton();
			this.toolbarRedo = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolbarDelete = new System.Windows.Forms.ToolStripButton();
			this.treeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addNodeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonsPanel.SuspendLayout();
			this.borderPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.toolStrip.SuspendLayout();
			this.treeContextMenu.SuspendLayout();
			this.addNodeContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonsPanel
			// 
			this.buttonsPanel.Controls.Add(this.saveButton);
			this.buttonsPanel.Controls.Add(this.cancelButton);
			this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonsPanel.Location = new System.Drawing.Point(0, 404);
			this.buttonsPanel.Name = "buttonsPanel";
			this.buttonsPanel.Size = new System.Drawing.Size(755, 51);
			this.buttonsPanel.TabIndex = 0;
			// 
			// saveButton
			// 
			this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.saveButton.Location = new System.Drawing.Point(587, 16);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(75, 23);
			this.saveButton.TabIndex = 1;
			this.saveButton.Text = "Save";
			this.saveButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.CausesValidation = false;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(668, 16);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 0;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// borderPanel
			// 
			this.borderPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.borderPanel.Controls.Add(this.splitContainer);
			this.borderPanel.Location = new System.Drawing.Point(0, 28);
			this.borderPanel.Name = "borderPanel";
			this.borderPanel.Padding = new System.Windows.Forms.Padding(5);
			this.borderPanel.Size = new System.Drawing.Size(755, 370);
			this.borderPanel.TabIndex = 2;
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(5, 5);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.treeView);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.propertyGrid);
			this.splitContainer.Size = new System.Drawing.Size(745, 360);
			this.splitContainer.SplitterDistance = 473;
			this.splitContainer.TabIndex = 0;
			// 
			// treeView
			// 
			this.treeView.AllowDrop = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.HideSelection = false;
			this.treeView.ItemHeight = 32;
			this.treeView.LabelEdit = true;
			this.treeView.Location = new System.Drawing.Point(0, 0);
			this.treeView.Name = "treeView";
			this.treeView.ShowRootLines = false;
			this.treeView.Size = new System.Drawing.Size(473, 360);
			this.treeView.TabIndex = 0;
			this.treeView.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.OnBeforeLabeledit);
			this.treeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.OnLabelEdit);
			this.treeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnTreeViewItemDrag);
			this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnTreeViewOnBeforeSelect);
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnTreeViewOnAfterSelect);
			this.treeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnTreeViewDragDrop);
			this.treeView.DragOver += new System.Windows.Forms.DragEventHandler(this.OnTreeViewDragOver);
			this.treeView.DoubleClick += new System.EventHandler(this.OnTreeViewDoubleClick);
			this.treeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnTreeViewMouseClick);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.propertyGrid.Location = new System.Drawing.Point(0, 0);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this.propertyGrid.Size = new System.Drawing.Size(268, 360);
			this.propertyGrid.TabIndex = 0;
			this.propertyGrid.ToolbarVisible = false;
			this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.OnPropertyGridPropertyValueChanged);
			// 
			// toolStrip
			// 
			this.toolStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolbarTop,
            this.toolbarUp,
            this.toolbarDown,
            this.toolbarBottom,
            this.toolStripSeparator1,
            this.toolbarCut,
            this.toolbarCopy,
            this.toolbarPaste,
            this.toolStripSeparator3,
            this.toolbarUndo,
            this.toolbarRedo,
            this.toolStripSeparator2,
            this.toolbarDelete});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
			this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.toolStrip.Size = new System.Drawing.Size(755, 28);
			this.toolStrip.TabIndex = 4;
			this.toolStrip.Text = "toolStrip1";
			// 
			// toolbarTop
			// 
			this.toolbarTop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarTop.Image = global::FolderAgentCore.Properties.Resources.Top;
			this.toolbarTop.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarTop.Name = "toolbarTop";
			this.toolbarTop.Size = new System.Drawing.Size(23, 20);
			this.toolbarTop.Text = "Move selected object to the top.";
			this.toolbarTop.Click += new System.EventHandler(this.OnToolbarTop);
			// 
			// toolbarUp
			// 
			this.toolbarUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarUp.Image = global::FolderAgentCore.Properties.Resources.MoveUp;
			this.toolbarUp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarUp.Name = "toolbarUp";
			this.toolbarUp.Size = new System.Drawing.Size(23, 20);
			this.toolbarUp.Text = "Move selected object up";
			this.toolbarUp.Click += new System.EventHandler(this.OnToolbarUp);
			// 
			// toolbarDown
			// 
			this.toolbarDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarDown.Image = global::FolderAgentCore.Properties.Resources.Down;
			this.toolbarDown.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarDown.Name = "toolbarDown";
			this.toolbarDown.Size = new System.Drawing.Size(23, 20);
			this.toolbarDown.Text = "Move selected object down.";
			this.toolbarDown.Click += new System.EventHandler(this.OnToolbarDown);
			// 
			// toolbarBottom
			// 
			this.toolbarBottom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarBottom.Image = global::FolderAgentCore.Properties.Resources.Bottom;
			this.toolbarBottom.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarBottom.Name = "toolbarBottom";
			this.toolbarBottom.Size = new System.Drawing.Size(23, 20);
			this.toolbarBottom.Text = "Move selected object to the bottom.";
			this.toolbarBottom.Click += new System.EventHandler(this.OnToolbarBottom);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 23);
			// 
			// toolbarCut
			// 
			this.toolbarCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarCut.Image = global::FolderAgentCore.Properties.Resources.cut;
			this.toolbarCut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarCut.Name = "toolbarCut";
			this.toolbarCut.Size = new System.Drawing.Size(23, 20);
			this.toolbarCut.Text = "Cut the current selection";
			this.toolbarCut.Click += new System.EventHandler(this.OnCut);
			// 
			// toolbarCopy
			// 
			this.toolbarCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarCopy.Image = global::FolderAgentCore.Properties.Resources.copy;
			this.toolbarCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarCopy.Name = "toolbarCopy";
			this.toolbarCopy.Size = new System.Drawing.Size(23, 20);
			this.toolbarCopy.Text = "Copy the current selection";
			this.toolbarCopy.Click += new System.EventHandler(this.OnCopy);
			// 
			// toolbarPaste
			// 
			this.toolbarPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarPaste.Image = global::FolderAgentCore.Properties.Resources.paste;
			this.toolbarPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarPaste.Name = "toolbarPaste";
			this.toolbarPaste.Size = new System.Drawing.Size(23, 20);
			this.toolbarPaste.Text = "Replace the current selection";
			this.toolbarPaste.Click += new System.EventHandler(this.OnPaste);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 23);
			// 
			// toolbarUndo
			// 
			this.toolbarUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarUndo.Image = global::FolderAgentCore.Properties.Resources.Undo;
			this.toolbarUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarUndo.Name = "toolbarUndo";
			this.toolbarUndo.Size = new System.Drawing.Size(23, 20);
			this.toolbarUndo.Text = "Undo last change";
			this.toolbarUndo.Click += new System.EventHandler(this.OnUndoChange);
			// 
			// toolbarRedo
			// 
			this.toolbarRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarRedo.Image = global::FolderAgentCore.Properties.Resources.Redo;
			this.toolbarRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarRedo.Name = "toolbarRedo";
			this.toolbarRedo.Size = new System.Drawing.Size(23, 20);
			this.toolbarRedo.Text = "Redo last undo";
			this.toolbarRedo.Click += new System.EventHandler(this.OnRedoChange);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 23);
			// 
			// toolbarDelete
			// 
			this.toolbarDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolbarDelete.Image = global::FolderAgentCore.Properties.Resources.DeleteButton1;
			this.toolbarDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolbarDelete.Name = "toolbarDelete";
			this.toolbarDelete.Size = new System.Drawing.Size(23, 20);
			this.toolbarDelete.Text = "Delete selected object";
			this.toolbarDelete.Click += new System.EventHandler(this.OnToolbarDelete);
			// 
			// treeContextMenu
			// 
			this.treeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem});
			this.treeContextMenu.Name = "treeContextMenu";
			this.treeContextMenu.Size = new System.Drawing.Size(103, 92);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			this.editToolStripMenuItem.Text = "Edit";
			this.editToolStripMenuItem.Click += new System.EventHandler(this.OnEdit);
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			this.cutToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			this.cutToolStripMenuItem.Text = "Cut";
			this.cutToolStripMenuItem.Click += new System.EventHandler(this.OnCut);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			this.copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			this.copyToolStripMenuItem.Text = "Copy";
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.OnCopy);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			this.pasteToolStripMenuItem.Text = "Paste";
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.OnPaste);
			// 
			// addNodeContextMenu
			// 
			this.addNodeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.pasteToolStripMenuItem1});
			this.addNodeContextMenu.Name = "addNodeContextMenu";
			this.addNodeContextMenu.Size = new System.Drawing.Size(103, 48);
			// 
			// addToolStripMenuItem
			// 
			this.addToolStripMenuItem.Name = "addToolStripMenuItem";
			this.addToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			this.addToolStripMenuItem.Text = "Add";
			this.addToolStripMenuItem.Click += new System.EventHandler(this.OnAdd);
			// 
			// pasteToolStripMenuItem1
			// 
			this.pasteToolStripMenuItem1.Name = "pasteToolStripMenuItem1";
			this.pasteToolStripMenuItem1.Size = new System.Drawing.Size(102, 22);
			this.pasteToolStripMenuItem1.Text = "Paste";
			this.pasteToolStripMenuItem1.Click += new System.EventHandler(this.OnPasteAtEnd);
			// 
			// ConfigurationForm
			// 
			this.AcceptButton = this.saveButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(755, 455);
			this.ControlBox = false;
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.borderPanel);
			this.Controls.Add(this.buttonsPanel);
			this.Name = "ConfigurationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Folder Agent Configuration";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
			this.Load += new System.EventHandler(this.OnLoad);
			this.buttonsPanel.ResumeLayout(false);
			this.borderPanel.ResumeLayout(false);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.treeContextMenu.ResumeLayout(false);
			this.addNodeContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Panel buttonsPanel;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Panel borderPanel;
		private System.Windows.Forms.SplitContainer splitContainer;
		public System.Windows.Forms.PropertyGrid propertyGrid;
		public System.Windows.Forms.TreeView treeView;
		private ToolStrip toolStrip;
		private ToolStripButton toolbarTop;
		private ToolStripButton toolbarUp;
		private ToolStripButton toolbarDown;
		private ToolStripButton toolbarBottom;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton toolbarUndo;
		private ToolStripButton toolbarRedo;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton toolbarDelete;
		private ContextMenuStrip treeContextMenu;
		private ToolStripMenuItem cutToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripButton toolbarCut;
		private ToolStripButton toolbarCopy;
		private ToolStripButton toolbarPaste;
		private ToolStripSeparator toolStripSeparator3;
		private ContextMenuStrip addNodeContextMenu;
		private ToolStripMenuItem addToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem1;
		private ToolStripMenuItem editToolStripMenuItem;
	}
}
