/*
 * Undoable paste that replaces a node's whole subtree with an object read from the clipboard. The
 * old subtree is deep-cloned as an object at construction. Undo can then rebuild it with Replace
 * after Do has discarded those nodes.
 */
using System.Windows.Forms;
using SDK;

namespace FolderAgentCore.UI.UndoableActions
{
  internal class PasteReplaceAction : UndoableAction
  {
    private readonly string _nodePath;
    readonly TreeView _treeView;
    readonly ITreeObject _oldTreeObject;

    public PasteReplaceAction(TreeNode node, TreeView treeView)
    {
      _nodePath = node.GetIndexPath();
      _oldTreeObject = node.ToTreeObject().DeepClone();
      _treeView = treeView;
    }

    public override void Do()
    {
      // Does nothing when the clipboard is empty or holds no "faxml" string. Paths resolve from
      // the first root node.
      var data = Clipboard.GetDataObject();
      if (data == null) return;
      var item = data.GetData("faxml") as string;
      if (item == null) return;
      var node = _treeView.Nodes[0].GetNodeFromIndexPath(_nodePath);
      node.Replace(item.ToTreeObject());
    }

    public override void Undo()
    {
      var node = _treeView.Nodes[0].GetNodeFromIndexPath(_nodePath);
      node.Replace(_oldTreeObject);
    }
  }
}
