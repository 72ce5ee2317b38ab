/*
 * Tree view helpers that mirror a tree of ITreeObject items into TreeNodes and back.
 * PopulateTreeNodes and Replace build nodes whose Tag is a shallow clone of each object, and
 * append an add entry (Tag AddNewObjectTag) as the last child wherever more children are allowed.
 * ToTreeObject rebuilds an object graph from the nodes. Nodes are also located by comma-separated
 * index paths from the root, which the undo actions store, and several checks here assume the add
 * entry is the last child.
 */
using System.Linq;
using System.Windows.Forms;
using FolderAgentCore.Properties;
using SDK;
using SDK.Attributes;

namespace FolderAgentCore.UI
{
  public static class NodeExtensions
  {
    /// <summary>
    /// Walks down one child index per comma-separated part. For example, "1,3" takes child 1, then
    /// recurses with "3" to take that node's child 3. A blank path returns this node itself, and a
    /// non-numeric part makes int.Parse throw.
    /// </summary>
    public static TreeNode GetNodeFromIndexPath(this TreeNode node, string path)
    {
      if (path.Trim().Length == 0) return node;
      var parts = path.Split(',');
      var index = int.Parse(parts[0]);
      var childNode = node.Nodes[index];
      if (childNode == null)
      {
        return null;
      }
      if (parts.Length == 1)
      {
        return childNode;
      }
      return GetNodeFromIndexPath(childNode, path.Substring(parts[0].Length + 1));
    }

    /// <summary>
    /// Inverse of GetNodeFromIndexPath. A root yields "", its child at index 2 yields "2", and that
    /// child's child at index 0 yields "2,0", with no leading comma.
    /// </summary>
    public static string GetIndexPath(this TreeNode node)
    {
      if (node.Parent == null)
      {
        return "";
      }
      var parentPath = node.Parent.GetIndexPath();
      if (parentPath.Length == 0)
      {
        return string.Format("{0}", node.Index);
      }
      return string.Format("{0},{1}", parentPath, node.Index);
    }

    public static TreeNode GetRootNode(this TreeNode node)
    {
      if (node.Parent != null) return GetRootNode(node.Parent);
      return node;
    }

    public static bool IsTopNode(this TreeNode node)
    {
      return node.Index == 0;
    }

    /// <summary>
    /// A root counts as bottom. Otherwise this is true only for the last child, which may be the
    /// add entry.
    /// </summary>
    public static bool IsBottomNode(this TreeNode node)
    {
      if (node.Parent == null) return true;
      return node.Index == node.Parent.Nodes.Count - 1;
    }

    /// <summary>
    /// True for the second-to-last child, which is the last real object when an add entry ends the
    /// list.
    /// </summary>
    public static bool IsPenultimateNode(this TreeNode node)
    {
      if (node.Parent == null) return false;
      return node.Index == node.Parent.Nodes.Count - 2;
    }

    public static bool IsRootNode(this TreeNode node)
    {
      return node.Parent == null;
    }

    /// <summary>
    /// Walks up through parents. A node is not its own descendant, and a root is a descendant of
    /// nothing.
    /// </summary>
    public static bool IsDescendentOf(this TreeNode descendent, TreeNode ancester)
    {
      if (ancester == null) throw new System.NullReferenceException("Ancestor cannot be null");
      if (descendent.Parent == null) return false;
      if (descendent.Parent == ancester) return true;
      return IsDescendentOf(descendent.Parent, ancester);
    }

    public static bool IsAddNode(this TreeNode node)
    {
      return node.Tag is AddNewObjectTag;
    }

    /// <summary>
    /// The child nodes that hold objects, leaving out the add entry.
    /// </summary>
    public static int GetChildNodeCount(this TreeNode node)
    {
      return node.Nodes.OfType<TreeNode>().Count(child => !child.IsAddNode());
    }

    public static bool HasAddNodeChild(this TreeNode node)
    {
      return node.Nodes.OfType<TreeNode>().Any(child => child.Tag is AddNewObjectTag);
    }

    /// <summary>
    /// When the parent ends with an add entry, its last object sits at the penultimate position and
    /// must not move below that entry. In that case the penultimate node is refused instead of the
    /// bottom one.
    /// </summary>
    public static bool CanBeMovedDown(this TreeNode node)
    {
      if (node.IsRootNode()) return false;
      if (node.Parent.HasAddNodeChild())
      {
        if (node.IsPenultimateNode()) return false;
      }
      else
      {
        if (node.IsBottomNode()) return false;
      }
      return true;
    }

    /// <summary>
    /// A parent whose Tag is not an ITreeObject imposes no minimum. Otherwise the node can be
    /// deleted only while the sibling count exceeds the minimum. That count leaves out any add entry.
    /// </summary>
    public static bool CanBeDeleted(this TreeNode node)
    {
      if (node.IsRootNode()) return false;
      if (node.IsAddNode()) return false;
      // If there is a minimum child count, check it:
      var parent = node.Parent.Tag as ITreeObject;
      if (parent == null) return true;
      var minimumChildCount = parent.GetMinimumChildCount();
      // For example, with a minimum of 1, a parent holding one object plus its add entry gives a
      // count of 1, so deletion is refused; with two objects it is allowed.
      if (node.Parent.GetChildNodeCount() <= minimumChildCount) return false;
      return true;
    }

    /// <summary>
    /// GetNodeCount(false) counts direct children only. Subtracting 2 instead of 1 skips a trailing
    /// add entry: three objects plus the add entry give 4 - 2 = 2.
    /// </summary>
    public static int GetIndexOfLastSibling(this TreeNode node)
    {
      if (!node.Parent.HasAddNodeChild()) 
        return node.Parent.GetNodeCount(false) - 1;
      return node.Parent.GetNodeCount(false) - 2;
    }

    /// <summary>
    /// Appends rather than inserts, so the add entry lands after any children already present.
    /// Nothing is added for a parent that takes no children or already holds its maximum, for
    /// example 3 children with a maximum of 3.
    /// </summary>
    public static void CreateAddNode(this TreeNodeCollection nodes, ITreeObject parent)
    {
      if (parent.GetChildType() == TreeObjectChildType.None) return;
      var maximumChildCount = parent.GetMaximumChildCount();
      if (parent.Children.Count >= maximumChildCount) return;
      var addNode = new TreeNode
      {
        Tag = new AddNewObjectTag(),
        Text = GetAddNodeText(parent),
        ImageKey = "Add",
        SelectedImageKey = "Add"
      };
      nodes.Add(addNode);
    }

    /// <summary>
    /// A prompt attribute declared directly on the parent's concrete type wins, and inherited
    /// attributes are not searched. Otherwise the text depends on the kind of child allowed, with a
    /// generic fallback.
    /// </summary>
    private static string GetAddNodeText(ITreeObject parent)
    {
      var t = parent.GetType();
      var promptAttributes = t.GetCustomAttributes(typeof (AttachmentPromptAttribute), false);
      foreach (AttachmentPromptAttribute prompt in promptAttributes)
      {
        return prompt.Prompt;
      }
      switch (parent.GetChildType())
      {
        case TreeObjectChildType.MonitorsOnly:
          return "<-- Click to add a new monitor";
        case TreeObjectChildType.ActionsOnly:
          return "<-- Click to add a new action to this monitor";
        case TreeObjectChildType.Other:
          return "<-- Click to add an attachment";
      }
      return "Add a new object";
    }

    /// <summary>
    /// Builds one node for treeObject and, recursively, its whole subtree. A ProxyTreeObject is
    /// unwrapped first so the node shows the wrapped object. The image key is the type's full name,
    /// matching the keys registered in IconsImageList.
    /// </summary>
    public static void PopulateTreeNodes(this TreeNodeCollection nodes, ITreeObject treeObject)
    {
      if (treeObject is ProxyTreeObject)
      {
        treeObject = (treeObject as ProxyTreeObject).Child;
      }

      var key = treeObject.GetType().ToString();
      var treeNode = new TreeNode
      {
        Tag = treeObject.ShallowClone(),
        Text = treeObject.Title,
        ImageKey = key,
        SelectedImageKey = key
      };
      nodes.Add(treeNode);
      if (treeObject.GetChildType() != TreeObjectChildType.None)
      {
        foreach (var childTreeObject in treeObject.Children)
        {
          PopulateTreeNodes(treeNode.Nodes, childTreeObject);
        }
        // CreateAddNode repeats this maximum check, so the add entry appears only while there is
        // room for another child.
        if (treeObject.Children.Count < treeObject.GetMaximumChildCount())
        {
          CreateAddNode(treeNode.Nodes, treeObject);
        }
      }
    }

    /// <summary>
    /// Rebuilds this node in place from treeObject, keeping its position and parent. Existing
    /// children, including any add entry, are discarded first. Unlike PopulateTreeNodes, this
    /// method does not unwrap a ProxyTreeObject.
    /// </summary>
    public static void Replace(this TreeNode node, ITreeObject treeObject)
    {
      var key = treeObject.GetType().ToString();
      node.Nodes.Clear();
      node.Tag = treeObject.ShallowClone();
      node.Text = treeObject.Title;
      node.ImageKey = key;
      node.SelectedImageKey = key;
      if (treeObject.GetChildType() != TreeObjectChildType.None)
      {
        foreach (var childTreeObject in treeObject.Children)
        {
          PopulateTreeNodes(node.Nodes, childTreeObject);
        }
        node.Nodes.CreateAddNode(treeObject);
      }
    }

    /// <summary>
    /// Reverse of PopulateTreeNodes. The returned graph is built from shallow clones of the node
    /// tags, not from the tags themselves.
    /// </summary>
    public static ITreeObject ToTreeObject(this TreeNode node)
    {
      var item = (ITreeObject) node.Tag;
      var result = item.ShallowClone();
      AddChildrenToTreeObject(node, result);
      return result;
    }

    /// <summary>
    /// Each child node whose Tag is an ITreeObject is cloned, wrapped in a ProxyTreeObject,
    /// appended and then filled recursively. Nodes with any other Tag are skipped. A destination
    /// with null Children takes no children.
    /// </summary>
    private static void AddChildrenToTreeObject(TreeNode sourceNode, ITreeObject destinationObject)
    {
      if (destinationObject.Children == null) return;
      var nodes =
        from n in sourceNode.Nodes.OfType<TreeNode>()
        where n.Tag is ITreeObject
        select n;
      foreach (var node in nodes)
      {
        var newObject = ((ITreeObject) node.Tag).ShallowClone();
        destinationObject.Children.Add(new ProxyTreeObject(newObject));
        AddChildrenToTreeObject(node, newObject);
      }
    }

  }
}
