/*
 * Moves a tree node to a new parent and position as an undoable step, recording both parents as
 * index paths from the tree's root rather than as node references. The constructor captures the
 * node's current position and validates the target. Do resolves both paths against the root, then
 * removes and reinserts the node. Undo takes the node from whatever parent now holds it and puts
 * it back at the recorded spot, and both select it in the view.
 */
using System;
using System.Windows.Forms;

namespace FolderAgentCore.UI.UndoableActions
{
    public class MoveAction : UndoableAction
    {
        private readonly TreeNode _node;
        private readonly string _newParentPath;
        private readonly int _newIndex;
        private readonly string _oldParentPath;
        private readonly int _oldIndex;
        private readonly TreeNode _rootNode;

        public MoveAction(TreeNode node, TreeNode newParent, int newIndex, TreeView treeView)
        {
            // _rootNode must be assigned before IndexOutOfBounds runs below, because that check
            // resolves the new parent's path from it.
            _rootNode = node.GetRootNode();
            TreeView = treeView;
            _node = node;
            _newParentPath = newParent.GetIndexPath();
            _newIndex = newIndex;

            // The old position is read before anything moves so Undo can restore it; for example,
            // a node that is its parent's third child records index 2.
            _oldIndex = node.Index;
            _oldParentPath = node.Parent.GetIndexPath();

            if (_node == null || _node.Parent == null || IndexOutOfBounds())
            {
                throw new ApplicationException("Unexpected parameters to MoveAction.Do");
            }

            // Rejects a move that would change nothing: the same parent object and the index the
            // node already holds.
            if (ReferenceEquals(_node.Parent, newParent) && _newIndex == _node.Index)
            {
                throw new ApplicationException("Cannot move object onto itself");
            }
        }

        public override void Do()
        {
            TreeNode oldParent = _rootNode.GetNodeFromIndexPath(_oldParentPath);
            TreeNode newParent = _rootNode.GetNodeFromIndexPath(_newParentPath);

            oldParent.Nodes.RemoveAt(_oldIndex);
            newParent.Nodes.Insert(_newIndex, _node);

            TreeView.SelectedNode = _node;
        }

        private bool IndexOutOfBounds()
        {
            TreeNode newParent = _rootNode.GetNodeFromIndexPath(_newParentPath);
            // Within one parent the node is removed first, so Count - 1 is the last index; another
            // parent can take it at its end, at index Count.
            return _newIndex < 0 || _newIndex > newParent.Nodes.Count - (ReferenceEquals(_node.Parent, newParent) ? 1 : 0);
        }

        public override void Undo()
        {
            if (_node == null || _node.Parent == null) return;

            TreeNode newParent = _node.Parent;

            newParent.Nodes.Remove(_node);

            TreeNode oldParent = _rootNode.GetNodeFromIndexPath(_oldParentPath);

            oldParent.Nodes.Insert(_oldIndex, _node);
            TreeView.SelectedNode = _node;
        }
    }
}
