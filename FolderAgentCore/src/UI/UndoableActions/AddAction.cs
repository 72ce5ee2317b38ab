/*
 * Undoable insertion of a new object, with its subtree, under the parent of a clicked add entry.
 * The parent is stored as an index path from the root and looked up again in Do and Undo. Both
 * therefore rely on the tree having the same shape as at construction.
 */
using System.Windows.Forms;
using SDK;

namespace FolderAgentCore.UI.UndoableActions
{
  public class AddAction : UndoableAction
  {
    private readonly ITreeObject _newObject;

    private readonly string _parentNodePath; // The path to the parent node
    private readonly TreeNode _rootNode; // The root node of the tree

    /// <summary>
    /// addNode must have a parent; that parent's path and root are captured here.
    /// </summary>
    public AddAction(ITreeObject newObject, TreeNode addNode, TreeView treeView)
    {
      _newObject = newObject;
      var parentNode = addNode.Parent;
      TreeView = treeView;
      if (parentNode == null)
      {
        throw new System.ArgumentNullException(null, "addNode has no parent");
      }
      _parentNodePath = parentNode.GetIndexPath();
      _rootNode = parentNode.GetRootNode();
    }

    public override void Do()
    {
      SaveSelectedNode();
      var key = _newObject.GetType().ToString();
      // The tag is the object itself rather than a clone, unlike in PopulateTreeNodes.
      var newNode = new TreeNode
      {
        Text = _newObject.Title,
        Tag = _newObject,
        ImageKey = key,
        SelectedImageKey = key
      };
      var parentNode = _rootNode.GetNodeFromIndexPath(_parentNodePath);
      // Inserts at Count - 1, just before the add entry that ends the list. Undo later removes
      // position Count - 2 on the same assumption.
      parentNode.Nodes.Insert(parentNode.Nodes.Count - 1, newNode);
      AddChildren(newNode);
      newNode.ExpandAll();
      TreeView.SelectedNode = newNode;
    }

    /*
     * Recursively add the children to the tree node from the object tree.
     */
    private void AddChildren(TreeNode node)
    {
      var t = (ITreeObject) node.Tag;
      if (t.GetChildType() == TreeObjectChildType.None)
      {
        return;
      }
      foreach (var child in t.Children)
      {
        var key = child.Child.GetType().ToString();
        var childNode = new TreeNode
        {
          Text = child.Title,
          Tag = child.Child,
          ImageKey = key,
          SelectedImageKey = key
        };
        node.Nodes.Add(childNode);
        AddChildren(childNode);
      }
      node.Nodes.CreateAddNode(t);
    }

    /*
     * Delete the added node.
     */
    public override void Undo()
    {
      var parent = _rootNode.GetNodeFromIndexPath(_parentNodePath);
      // After Do, the new node sits just before the add entry. For example, two objects plus the
      // add entry become indices 0, 1, 2 (new) and 3 (add), and Count - 2 = 2 removes the new
      // node.
      parent.Nodes.RemoveAt(parent.Nodes.Count - 2);
      RestoreSelectedNode();
    }
  }
}
