/*
 * Builds a syntax tree node that can print itself back as template-style text and compare itself
 * structurally with another node. ToString recurses through Children, because string.Format and
 * string.Join call ToString on each child node. Equals also recurses: it matches node type and
 * value, then compares the children in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cane
{
    public class TreeNode
    {
        public TreeNode()
        {
            Children = new List<TreeNode>();
        }

        public TreeNode(NodeType type)
        {
            NodeType = type;
            Children = new List<TreeNode>();
        }

        public TreeNode(NodeType type, IEnumerable<TreeNode> children)
        {
            NodeType = type;
            Children = new List<TreeNode>(children);
        }

        /// <summary>
        /// Each constructor gives a node its own list, and the third one copies the given sequence
        /// into it.
        /// </summary>
        public List<TreeNode> Children { get; set; }

        public NodeType NodeType { get; set; }

        /// <summary>
        /// The Text and Filter cases in ToString return this value as a string, and the Boolean
        /// case tests it as a bool.
        /// </summary>
        public dynamic Value { get; set; } 

        public override string ToString()
        {
            switch (NodeType)
            {
                case NodeType.Text:
                    return Value;
                case NodeType.Variable:
                    // The value comes first, then each child, all joined by " | ". For example,
                    // value "name" with a Filter child "upper" prints "name | upper".
                    return string.Join(" | ", new object[] { Value }.Concat(Children));
                case NodeType.Block:
                    return string.Join(" ", Children);
                case NodeType.If:
                    // Handles if-else
                    return Children.Count == 2
                        ? string.Format("{{% if {0} %}}{1}{{% endif %}}", Children[0], Children[1])
                        : string.Format("{{% if {0} %}}{1}{{% else %}}{2}{{% endif %}}", Children[0], Children[1], Children[2]);
                case NodeType.Boolean:
                    return Value ? "true" : "false";
                // Binary operators are wrapped in parentheses so nesting keeps its grouping. For
                // example, And over Equal(a, b) and true prints "((a == b) and true)".
                case NodeType.And:
                    return string.Format("({0} and {1})", Children[0], Children[1]);
                case NodeType.Or:
                    return string.Format("({0} or {1})", Children[0], Children[1]);
                case NodeType.Equal:
                    return string.Format("({0} == {1})", Children[0], Children[1]);
                case NodeType.NotEqual:
                    return string.Format("({0} != {1})", Children[0], Children[1]);
                case NodeType.GreaterThan:
                    return string.Format("({0} > {1})", Children[0], Children[1]);
                case NodeType.GreaterThanEqual:
                    return string.Format("({0} >= {1})", Children[0], Children[1]);
                case NodeType.LessThan:
                    return string.Format("({0} < {1})", Children[0], Children[1]);
                case NodeType.LessThanEqual:
                    return string.Format("({0} <= {1})", Children[0], Children[1]);
                case NodeType.Not:
                    return string.Format("!{0}", Children[0]);
                case NodeType.String:
                    return string.Format("\"{0}\"", Value);
                case NodeType.Number:
                    return string.Format("{0}", Value);
                case NodeType.Filter:
                    return Value;
                default:
                    return string.Format("Unknown {0}", NodeType);
            }
        }

        public override int GetHashCode()
        {
            // Children are left out of the hash, but equal nodes still hash alike, because Equals
            // also requires the same type and value.
            unchecked
            {
                return ((int)NodeType * 397) ^ (Value != null ? Value.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so an instance of a subclass never equals a base TreeNode.
            if (obj.GetType() != GetType()) return false;
            return Equals((TreeNode)obj);
        }

        protected bool Equals(TreeNode other)
        {
            return NodeType == other.NodeType && Equals(Value, other.Value) && ChildrenEquals(other);
        }

        private bool ChildrenEquals(TreeNode other)
        {
            // A shared list is equal at once. Otherwise the elements are compared pairwise in
            // order with Equals, which recurses into each child.
            return ReferenceEquals(Children, other.Children)
                   || Children.SequenceEqual(other.Children);
        }
    }
}
