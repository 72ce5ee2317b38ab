/*
 * Undoable removal of a non-root node that is not an add entry. The removed TreeNode instance is
 * kept, so Undo reinserts the same node, with its subtree, at its old index. The parent is found
 * again by its index path from the root.
 */
using System.Windows.Forms;
using SDK;

namespace FolderAgentCore.UI.UndoableActions
{
  public class DeleteAction : UndoableAction
  {
    private readonly string _parentNodePath;
    private readonly int _index;
    private readonly TreeNode _node; // The node we're deleting. We need this for the undo() method
    private readonly TreeNode _rootNode; // The top node in the tree.

    /// <summary>
    /// Throws for an add entry and for a node that has no parent.
    /// </summary>
    public DeleteAction(TreeNode nodeToDelete, TreeView treeView)
    {
      TreeView = treeView;
      _rootNode = nodeToDelete.GetRootNode();
      _node = nodeToDelete;
      if (nodeToDelete == null || nodeToDelete.Tag is AddNewObjectTag)
      {
        throw new System.ApplicationException("Cannot delete a non existant or add node");
      }
      _index = nodeToDelete.Index;
      if (nodeToDelete.Parent == null)
      {
        throw new System.ApplicationException("Cannot delete a node with no parent.");
      }
      _parentNodePath = nodeToDelete.Parent.GetIndexPath();
    }

    public override void Do()
    {
      // The selection is saved before removal and is restored only by Undo.
      SaveSelectedNode();
      var parent = _rootNode.GetNodeFromIndexPath(_parentNodePath);
      parent.Nodes.RemoveAt(_index);
    }

    public override void Undo()
    {
      var parent = _rootNode.GetNodeFromIndexPath(_parentNodePath);
      parent.Nodes.Insert(_index, _node);
      RestoreSelectedNode();
    }
  }
}
