/*
 * Edits a tree of configuration objects in a TreeView, where each node's Tag holds its object and
 * a PropertyGrid shows the selected one. Every structural change (add, delete, move, paste or
 * drag) goes through _undoManager.Do as an action object. After each one, _dirty is set and
 * SetToolbarIcons works out which commands apply to the current selection. Cut and copy put an
 * object's XML on the clipboard under the "faxml" format. Pasting and dropping are allowed only
 * when the object's interface matches the child type that the target's parent requires. Load
 * restores the window bounds and expanded branches; closing stores them, then either confirms
 * discarding changes or validates the tree before saving.
 */
namespace FolderAgentCore.UI
{
	using System;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using FolderAgentCore.Properties;
	using FolderAgentCore.UI.UndoableActions;
	using SDK;
	using SDK.Attributes;
	using Settings = FolderAgentCore.Properties.Settings;

	public sealed partial class ConfigurationForm : Form, IFormWithTreeView, IFormWithPropertyGrid
	{
		/// <summary>
		/// Holds each tree edit as an action so it can be undone and redone; the Undo and Redo
		/// buttons are enabled from its CanUndo and CanRedo.
		/// </summary>
		private readonly UndoManager _undoManager;
		/// <summary>
		/// Only ever set to true here, including by undo-free edits such as property grid changes;
		/// OnFormClosing reads it to choose between closing straight away, asking to discard, or
		/// validating.
		/// </summary>
		private bool _dirty;

		public ConfigurationForm(ITreeObject treeObject)
		{
			// Set before InitializeComponent so that, with AutoScaleMode.Font, the designer layout
			// is scaled against the system dialog font.
			Font = SystemFonts.MessageBoxFont;
			InitializeComponent();

			// OnFormClosing compares DialogResult with OK to tell a Save close from any other
			// close.
			saveButton.DialogResult = DialogResult.OK;
			cancelButton.DialogResult = DialogResult.Cancel;

			AutoScaleMode = AutoScaleMode.Font;

			_undoManager = new UndoManager();

			treeView.ImageList = IconsImageList.ImageList;
			treeView.Select();
			treeView.Nodes.PopulateTreeNodes(treeObject);
			// Expands everything as a default; OnLoad later applies any saved expand or collapse
			// state over this.
			treeView.ExpandAll();
			this.SetTextBasedOnVersion();
			SetToolbarIcons();
		}

		/// <summary>
		/// Move and delete buttons are switched off first, so they stay off when nothing is
		/// selected, while undo and redo depend only on the manager.
		/// </summary>
		private void SetToolbarIcons()
		{
			toolbarTop.Enabled = toolbarUp.Enabled = toolbarDown.Enabled = toolbarBottom.Enabled = toolbarDelete.Enabled = false;
			toolbarUndo.Enabled = _undoManager.CanUndo();
			toolbarRedo.Enabled = _undoManager.CanRedo();

			TreeNode node = treeView.SelectedNode;

			if (node == null)
				return;

			toolbarTop.Enabled = toolbarUp.Enabled = !node.IsTopNode();
			toolbarDown.Enabled = toolbarBottom.Enabled = node.CanBeMovedDown();
			toolbarCut.Enabled = toolbarDelete.Enabled = node.CanBeDeleted();
			toolbarCopy.Enabled = treeView.SelectedNode != null;
			toolbarPaste.Enabled = IsValidTypeToPaste();
		}

		/// <summary>
		/// Placeholder "add" nodes are never left selected: the selection moves to the sibling just
		/// above, or to the parent when the placeholder is its only child. Example: three real
		/// children plus the placeholder give Count 4, so Nodes[2] is selected. Cancelling stops
		/// the original selection.
		/// </summary>
		private void OnTreeViewOnBeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			if (!(e.Node.Tag is AddNewObjectTag))
				return;

			TreeNode node = e.Node.Parent;
			treeView.SelectedNode = node.Nodes.Count > 1 ? node.Nodes[node.GetNodeCount(false) - 2] : node;
			e.Cancel = true;
		}

		private void OnTreeViewOnAfterSelect(object sender, TreeViewEventArgs e)
		{
			UpdatePropertyGridSelectedObject();
			SetToolbarIcons();
		}

		void OnTreeViewMouseClick(object sender, MouseEventArgs e)
		{
			TreeNode node = treeView.GetNodeAt(e.X, e.Y);
			if (node == null)
				return;

			// A right click on a normal node opens the edit menu, a right click on a placeholder
			// opens the Add/Paste menu, and a left click on a placeholder adds at once.
			bool addNode = node.Tag is AddNewObjectTag;

			// show the normal context menu
			if (e.Button == MouseButtons.Right && !addNode)
			{
				treeView.SelectedNode = node;

				// Menu items are looked up by the Name values set in the designer.
				treeContextMenu.Items["cutToolStripMenuItem"].Enabled = node.CanBeDeleted();
				treeContextMenu.Items["pasteToolStripMenuItem"].Enabled = IsValidTypeToPaste();
				EnableEditMenu(node);

				treeContextMenu.Show(treeView, e.X, e.Y);
				return;
			}

			// show the "Add #" context menu
			if (e.Button == MouseButtons.Right && addNode)
			{
				// Clearing the tag lets OnTreeViewOnBeforeSelect accept this placeholder as the
				// selection, since OnAdd acts on treeView.SelectedNode; the Closed handler puts
				// the original tag back.
				object oldTag = node.Tag;
				node.Tag = null;
				treeView.SelectedNode = node;

				if (node.Parent != null && node.Parent.Tag is ITreeObject)
				{
					// Items[1] is the Paste entry, by the designer's order; it is enabled only
					// when the clipboard object fits the parent's child type.
					var parent = (node.Parent.Tag as ITreeObject);
// ReSharper disable PossibleNullReferenceException
					addNodeContextMenu.Items[1].Enabled = IsMatchingType(GetTreeObjectFromClipboard(), parent.GetChildType());
// ReSharper restore PossibleNullReferenceException
				}

				ToolStripDropDownClosedEventHandler restoreTag = null;
				restoreTag = (o, args) => { node.Tag = oldTag; addNodeContextMenu.Closed -= restoreTag; };
				addNodeContextMenu.Closed += restoreTag;
				addNodeContextMenu.Show(treeView, e.X, e.Y);

				return;
			}

			// just add it "straight away"
			
			// Is it an editable Tree Node?
			if (addNode)
			{
				// The hit area reaches 36 pixels left of the label's Bounds, so clicks just before
				// the text, where the node image sits, also add.
				if (e.X >= node.Bounds.Left - 36 && e.X <= node.Bounds.Right)
				{
					AddObjectToTree(node);
				}
			}
		}

		/// <summary>
		/// Edit is enabled only for IEditableTreeObject nodes; the tooltip shows the text of the
		/// first DesignerVerb on a HotCommandSite, and is empty otherwise.
		/// </summary>
		private void EnableEditMenu(TreeNode node)
		{
			ToolStripItem editMenuItem = treeContextMenu.Items["editToolStripMenuItem"];
			editMenuItem.ToolTipText = "";

			editMenuItem.Enabled = node.Tag is IEditableTreeObject;

			if (!editMenuItem.Enabled)
				return;

			var editableTreeObject = node.Tag as IEditableTreeObject;

			if (editableTreeObject == null)
				return;

			var hcs = editableTreeObject.Site as HotCommandSite;

			if (hcs == null)
				return;

			var firstVerb = hcs.Verbs.OfType<System.ComponentModel.Design.DesignerVerb>().FirstOrDefault();

			if (firstVerb == null)
				return;

			editMenuItem.ToolTipText = firstVerb.Text;
		}

		/// <summary>
		/// addNode must be a placeholder whose parent Tag is an ITreeObject; the picker offers
		/// objects of that parent's child type.
		/// </summary>
		private void AddObjectToTree(TreeNode addNode)
		{
			TreeNode node = addNode.Parent;
			var treeObject = (ITreeObject)node.Tag;

			var workingTreeObjectTypeForm = new ObjectSelectorForm(treeObject.GetChildType());

			ITreeObject newTreeObject = workingTreeObjectTypeForm.SelectObject(this);

			if (newTreeObject == null)
			{
				// They canceled, so click back on the Add
				if (treeView.SelectedNode != null && treeView.SelectedNode.Tag is AddNewObjectTag)
					treeView.SelectedNode = treeView.SelectedNode.Parent;

				return;
			}

			var initTreeObject = newTreeObject as IInitialisableTreeObject;

			// An object may refuse initialisation, in which case nothing is added and no undo
			// entry is made.
			if ((initTreeObject != null) && !initTreeObject.Initialise(this))
				return;

			// The placeholder node is passed as the insertion point for the new object.
			_undoManager.Do(new AddAction(newTreeObject, addNode, treeView));
			_dirty = true;
			SetToolbarIcons();
		}

		private void OnToolbarDelete(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;

			if (node == null)
				return;

			if (node.IsBottomNode())
				return;

			_undoManager.Do(new DeleteAction(node, treeView));
			_dirty = true;
			SetToolbarIcons();
		}

		private void OnToolbarTop(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;

			if (node.IsTopNode())
				return;

			// Index 0 within the same parent, so the node becomes the first child.
			_undoManager.Do(new MoveAction(node, node.Parent, 0, treeView));
			// Reselects the moved node so the toolbar and grid follow it.
			treeView.SelectedNode = node;

			_dirty = true;
			SetToolbarIcons();
		}

		private void OnToolbarUp(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;

			if (node.IsTopNode())
				return;

			// For example, a node at index 2 moves to 1.
			_undoManager.Do(new MoveAction(node, node.Parent, node.Index - 1, treeView));
			treeView.SelectedNode = node;

			_dirty = true;
			SetToolbarIcons();
		}

		private void OnUndoChange(object sender, EventArgs e)
		{
			// Undo and redo leave _dirty unchanged, so undoing every edit still counts as unsaved.
			_undoManager.Undo();
			SetToolbarIcons();
		}

		private void OnRedoChange(object sender, EventArgs e)
		{
			_undoManager.ReDo();
			SetToolbarIcons();
		}

		private void OnToolbarDown(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;

			if (!node.CanBeMovedDown())
				return;

			_undoManager.Do(new MoveAction(node, node.Parent, node.Index + 1, treeView));
			treeView.SelectedNode = node;

			_dirty = true;
			SetToolbarIcons();
		}

		private void OnToolbarBottom(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;

			if (!node.CanBeMovedDown())
				return;
            _undoManager.Do(new MoveAction(node, node.Parent, node.GetIndexOfLastSibling(), treeView));
			treeView.SelectedNode = node;

			_dirty = true;
			SetToolbarIcons();
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// Window bounds and tree state are gathered on every close, but the settings are
			// written only when the window is clean or when Save was pressed; a confirmed discard
			// writes them nowhere.
			Settings s = SaveFormLocation();
			SaveTreeState();

			if (!_dirty)
			{
				s.Save();
				return;
			}

			if (DialogResult != DialogResult.OK)
			{
				DialogResult result = MessageBox.Show(this, "Do you want close the Window without saving your changes?", Text, MessageBoxButtons.YesNo);
				// Answering No cancels the close and keeps the edits open.
				e.Cancel = result != DialogResult.Yes;
			}
			else
			{
				s.Save();
				// Runs after the settings are saved; any validation error cancels the close and
				// leaves the form open.
				ValidateTree(e);
			}
		}

		private void ValidateTree(FormClosingEventArgs e)
		{
			// Only the first root node and its descendants are validated.
			TreeNodeCollection rootNodes = treeView.Nodes;

			if (rootNodes.Count > 0)
				ValidateTreeNode(rootNodes[0], e);
		}

		/// <summary>
		/// Children are checked before their parent. Each failing node selects itself, shows its
		/// own message and sets Cancel. Example: an invalid child under an invalid parent gives two
		/// messages, and the parent ends up selected.
		/// </summary>
		private void ValidateTreeNode(TreeNode treeNode, FormClosingEventArgs e)
		{
			foreach (var node in treeNode.Nodes.Cast<TreeNode>())
			{
				ValidateTreeNode(node, e);
			}

			var validate = treeNode.Tag as IValidate;

			if (validate == null)
				return;

			string validationError = validate.Validate();

			// A null result means the object is valid.
			if (validationError == null)
				return;
			
			treeView.SelectedNode = treeNode;
			MessageBox.Show(validationError, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			e.Cancel = true;
		}

		private void OnPropertyGridPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			_dirty = true;
			// An edited property may change the Title, so the node label is refreshed from it.
			UpdateSelectedTreeNodeTextFromObject();
		}

		private void UpdateSelectedTreeNodeTextFromObject()
		{
			TreeNode node = treeView.SelectedNode;
			if (node == null)
				return;

			var treeObject = node.Tag as ITreeObject;
			if (treeObject == null)
				return;

			node.Text = treeObject.Title;

			SetToolbarIcons();
		}

		private void OnCut(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;
			if (node == null)
				return;
			if (node.IsBottomNode())
				return;

			// Copies before deleting, so undoing the cut brings the node back while the clipboard
			// keeps its copy.
			OnCopy(sender, e);

			_undoManager.Do(new DeleteAction(node, treeView));
			_dirty = true;
			SetToolbarIcons();
		}

		private void OnCopy(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;
			if (node == null)
				return;

			ITreeObject treeObject = node.ToTreeObject();
			if (treeObject == null)
				return;

			// The format name must match the one GetTreeObjectFromClipboard looks for.
			var dataObject = new DataObject("faxml", treeObject.ToXML());

			Clipboard.SetDataObject(dataObject);

			// Refreshes the toolbar so Paste reflects the new clipboard contents.
			SetToolbarIcons();
		}

		private void OnPaste(object sender, EventArgs e)
		{
			// Paste replaces the selected node, so the clipboard object must fit the type the
			// node's parent requires.
			if (!IsValidTypeToPaste())
				return;

			TreeNode node = treeView.SelectedNode;
			if (node == null)
				return;

			_undoManager.Do(new PasteReplaceAction(node, treeView));
			
			// Re-reads the selected node's Tag so the grid shows the object the node now holds.
			UpdatePropertyGridSelectedObject();
			SetToolbarIcons();
			_dirty = true;
		}

		private void UpdatePropertyGridSelectedObject()
		{
			TreeNode node = treeView.SelectedNode;
			if (node != null && node.Tag != null)
				propertyGrid.SelectedObject = node.Tag;
		}

		/// <summary>
		/// Deserialises the clipboard on each call, including every selection change through
		/// SetToolbarIcons.
		/// </summary>
		private bool IsValidTypeToPaste()
		{
			TreeNode node = treeView.SelectedNode;
			if (node == null)
				return false;

			return IsMatchingType(GetTreeObjectFromClipboard(), GetRequiredType(node));
		}

		private ITreeObject GetTreeObjectFromClipboard()
		{
			IDataObject data = Clipboard.GetDataObject();

			// With no "faxml" data this returns null, and IsMatchingType then gives false for
			// every type, because 'is' is false for null.
			if (data == null || !data.GetFormats().Contains("faxml")) 
				return null;

			var xml = (string)data.GetData("faxml");

			return TreeObjectExtensions.ToTreeObject(xml);
		}

		private bool IsMatchingType(ITreeObject treeObject, TreeObjectChildType type)
		{
			switch (type)
			{
				// A parent without children accepts nothing; an undefined enum value throws.
				case TreeObjectChildType.NoChildren:
					return false;
				case TreeObjectChildType.Monitors:
					return treeObject is IMonitor;
				case TreeObjectChildType.Actions:
					return treeObject is IAction;
				case TreeObjectChildType.Attachments:
					return treeObject is IAttachments;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private TreeObjectChildType GetRequiredType(TreeNode node)
		{
			TreeNode parent = node.Parent;

			// Top-level nodes have no parent, and they must hold monitors.
			if (parent == null)
				return TreeObjectChildType.Monitors;

			var treeObject = parent.Tag as ITreeObject;

			if (treeObject == null)
				throw new ArgumentNullException("node", "GetRequiredType");

			return treeObject.GetChildType();
		}

		private void OnAdd(object sender, EventArgs e)
		{
			AddObjectToTree(treeView.SelectedNode);
		}

		/// <summary>
		/// Works only from a placeholder node: the pasted object is added at the placeholder's
		/// position, the end of the parent's children, and a type mismatch does nothing.
		/// </summary>
		private void OnPasteAtEnd(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;
			if (node == null || !(node.Tag is AddNewObjectTag))
				return;

			var treeObject = (ITreeObject)node.Parent.Tag;

			ITreeObject pasteTreeObject = GetTreeObjectFromClipboard();

			if (IsMatchingType(pasteTreeObject, treeObject.GetChildType()))
			{
				_undoManager.Do(new AddAction(pasteTreeObject, node, treeView));
				_dirty = true;
				SetToolbarIcons();
			}
		}

		private void OnLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			if (e.Node == null)
				return;

			var treeObject = e.Node.Tag as ITreeObject;

			if (treeObject == null)
				return;

			// Label is null when an edit ends without a change. A new title is set straight on the
			// object, bypassing the undo manager, and marks the form changed.
			if (e.Label != null)
			{
				treeObject.Title = e.Label;
				_dirty = true;
			}
			// Selection was cleared before the edit, so reselecting raises AfterSelect, and the
			// grid shows the new title.
			treeView.SelectedNode = e.Node;
		}

		private void OnBeforeLabeledit(object sender, NodeLabelEditEventArgs e)
		{
			// Clearing the selection here is what makes the reselect after the edit raise
			// AfterSelect.
			treeView.SelectedNode = null;
		}

		void OnTreeViewItemDrag(object sender, ItemDragEventArgs e)
		{
			treeView.SelectedNode = e.Item as TreeNode;
			// The TreeNode itself is the drag data that IsValidDropTarget and OnTreeViewDragDrop
			// read back.
			treeView.DoDragDrop(e.Item, DragDropEffects.All);
		}

		void OnTreeViewDragDrop(object sender, DragEventArgs e)
		{
			// IsValidDropTarget was called in DragOver, so it should be valid
			if (!IsValidDropTarget(e))
				return;

			// Drag coordinates are in screen space and must be converted before hit-testing.
			Point pt = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
			TreeNode dropNode = treeView.GetNodeAt(pt);

			if (dropNode == null)
				return;

			var draggedNode = (TreeNode)e.Data.GetData(typeof(TreeNode));

			// Within one parent, a target at or after the dragged node's index is lowered by one.
			// Example: A, B, C and the placeholder at 0 to 3. Dragging A onto C gives 2 - 1 = 1,
			// dropping it onto the placeholder gives 3 - 1 = 2, and dragging C onto A keeps 0.
			int dropIndex = dropNode.Index;

			// The node is right below where it currently is
			if (ReferenceEquals(draggedNode.Parent, dropNode.Parent))
			if (dropNode.Tag is AddNewObjectTag || dropNode.Index >= draggedNode.Index)
				dropIndex--;

			_undoManager.Do(new MoveAction(draggedNode, dropNode.Parent, dropIndex, treeView));
			_dirty = true;
			SetToolbarIcons();
		}

		/// <summary>
		/// Rules, in order: a node must be under the pointer, the data must be a TreeNode, the
		/// target is not the node itself or one of its descendants, child-count limits hold across
		/// parents, and the object's type fits the target's parent.
		/// </summary>
		private bool IsValidDropTarget(DragEventArgs e)
		{
			Point pt = treeView.PointToClient(new Point(e.X, e.Y));

			TreeNode target = treeView.GetNodeAt(pt);
			if (target == null)
				return false;

			// Is the object being dragged actually a tree node
			if (!e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
				return false;

			var draggedNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
			
			// Can't drop the node on itself
			if (ReferenceEquals(draggedNode, target))
				return false;
			
			// Can't drop a parent into one of its children
			if (target.IsDescendentOf(draggedNode))
				return false;

			if (!ReferenceEquals(draggedNode.Parent, target.Parent))
			{
			// Can't add a node if the parent node has exceeded its maximum
				var parentTreeObject = target.Parent?.Tag as ITreeObject;
				// The receiving parent must have fewer children than its maximum. The nodes are
				// counted, as a node's object holds no children, and add entries are left out.
				if (parentTreeObject != null && target.Parent.GetChildNodeCount() >= parentTreeObject.GetMaximumChildCount())
					return false;

				// Can't remove the last node of a parent node.
				var dragParentTreeObject = draggedNode.Parent.Tag as ITreeObject;

				// The source parent must keep at least its minimum. Example: with minimum 1 and
				// one node besides the add entry, the drag is refused.
				if (draggedNode.Parent.GetChildNodeCount() <= dragParentTreeObject.GetMinimumChildCount())
					return false;
			}

			return IsMatchingType((ITreeObject)draggedNode.Tag, GetRequiredType(target));
		}

		void OnTreeViewDragOver(object sender, DragEventArgs e)
		{
			// Re-evaluated on every drag movement, so the cursor shows Move only over valid
			// targets.
			e.Effect = IsValidDropTarget(e) ? DragDropEffects.Move : DragDropEffects.None;
			NativeMethods.Scroll(treeView);
		}

		public void RefreshPropertyGridSelectedObject()
		{
			// https://msdn.microsoft.com/en-us/library/266e3f9a.aspx
			// If there is a change to properties of an object you access from the SelectedObject property, 
			// you should reassign the SelectedObject property to update those changes. 
			// This property refreshes cached metadata that the PropertyGrid maintains.
			propertyGrid.SelectedObject = propertyGrid.SelectedObject;
		}

		public TreeView GetTreeView()
		{
			return treeView;
		}

		private void OnEdit(object sender, EventArgs e)
		{
			TreeNode node = treeView.SelectedNode;
			if (node == null)
				return;

			var editableTreeObject = node.Tag as IEditableTreeObject;

			if (editableTreeObject != null)
				editableTreeObject.Edit(this);
		}

		private void OnTreeViewDoubleClick(object sender, EventArgs e)
		{
			// The guard lets the hit test use the click position, not the current selection.
			var me = e as MouseEventArgs;

			if (me == null)
				return;

			TreeNode node = treeView.GetNodeAt(me.X, me.Y);

			if (node == null)
				return;
			
			var editableTreeObject = node.Tag as IEditableTreeObject;

			if (editableTreeObject != null)
				editableTreeObject.Edit(this);
		}

		void OnLoad(object sender, EventArgs e)
		{
			// Runs after the constructor has filled the tree, so saved paths can be matched to
			// nodes.
			LoadFormLocation();
			LoadTreeState();
		}

		private void LoadFormLocation()
		{
			Settings s = Settings.Default;

			// A zero size means no bounds were ever saved, so the designer's start position is
			// kept.
			if (s.Size == new System.Drawing.Size(0, 0))
				return;

			switch (s.WindowState)
			{
				case FormWindowState.Maximized:
					// Normal bounds are set before maximising, so restoring returns to them.
					Location = s.Location;
					Size = s.Size;
					WindowState = FormWindowState.Maximized;
					break;

				case FormWindowState.Normal:
					// Contains needs the whole rectangle inside one screen's working area, so a
					// window straddling two monitors falls back to the default placement.
					if (IsVisibleOnAnyScreen(new Rectangle(s.Location, s.Size)))
					{
						Location = s.Location;
						Size = s.Size;
					}
					break;
			}
		}

		/// <summary>
		/// Returns the settings without writing them; OnFormClosing decides whether to Save.
		/// </summary>
		private Settings SaveFormLocation()
		{
			Settings s = Settings.Default;

			switch (WindowState)
			{
				case FormWindowState.Maximized:

					// RestoreBounds gives the normal-state bounds while the window is maximised or
					// minimised.
					s.Location = RestoreBounds.Location;
					s.Size = RestoreBounds.Size;
					break;

				case FormWindowState.Normal:
					s.Location = Location;
					s.Size = Size;
					break;

				case FormWindowState.Minimized:
				default:
					s.Location = RestoreBounds.Location;
					s.Size = RestoreBounds.Size;
					break;
			}

			s.WindowState = WindowState;
			return s;
		}

		private bool IsVisibleOnAnyScreen(Rectangle rect)
		{
			return Screen.AllScreens.Any(screen => screen.WorkingArea.Contains(rect));
		}

		private void SaveTreeState()
		{
			// Assumes at least one root node; state is kept per root IHasID, in a file whose path
			// comes from TreeStateManager.
			TreeNode rootNode = treeView.Nodes[0];

			var id = rootNode.Tag as IHasID;

			if (id == null)
				return;

			using (var writer = new System.IO.StreamWriter(TreeStateManager.GetMonitorTreeStatePath(id)))
			{
				SaveTreeNodeStates(rootNode, writer);
			}
		}

		void SaveTreeNodeStates(TreeNode node, System.IO.TextWriter writer)
		{
			if (! node.IsAddNode())
				writer.WriteLine(node.GetIndexPath() + "=" + node.IsExpanded);

			foreach (var childNode in node.Nodes.OfType<TreeNode>())
			{
				SaveTreeNodeStates(childNode, writer);
			}
		}

		private void LoadTreeState()
		{
			TreeNode rootNode = treeView.Nodes[0];

			var id = rootNode.Tag as IHasID;

			if (id == null)
				return;

			if (!System.IO.File.Exists(TreeStateManager.GetMonitorTreeStatePath(id)))
				return;

			string[] allLines = System.IO.File.ReadAllLines(TreeStateManager.GetMonitorTreeStatePath(id));

			try
			{
				foreach (string myLine in allLines)
				{
					// A limit of 2 splits only at the first '='.
					string[] values = myLine.Split(new[] { '=' }, 2);
					TreeNode node = treeView.Nodes[0].GetNodeFromIndexPath(values[0]);

					if (node != null)
					{
						if (values[1] == true.ToString())
							node.Expand();
						else
							node.Collapse();
					}
				}
			} catch { }

			// Selecting the root raises AfterSelect, which fills the grid and the toolbar.
			treeView.SelectedNode = rootNode;
		}
	}
}
