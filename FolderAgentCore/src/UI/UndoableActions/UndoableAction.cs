/*
 * Base for tree edits that can be done and undone. The selection is saved as an index path, so it
 * survives nodes being recreated; an empty path restores selection to the first root.
 */
using System.Windows.Forms;

namespace FolderAgentCore.UI.UndoableActions
{
  public abstract class UndoableAction
  {
    private string _indexPath;
    protected TreeView TreeView;

    protected void SaveSelectedNode()
    {
      // TreeView must be set before this runs.
      var node = TreeView.SelectedNode;
      _indexPath = node == null ? "" : node.GetIndexPath();
    }

    protected void RestoreSelectedNode()
    {
      if (TreeView.Nodes.Count == 0) return;
      var node = TreeView.Nodes[0];
      TreeView.SelectedNode = node.GetNodeFromIndexPath(_indexPath);
    }

    public abstract void Do();

    public abstract void Undo();
  }
}
