using System;

using System.Linq;
using System.Text;

namespace Cane
{
    public partial class Template
    {
        /// <summary>
        /// Comparing an int with a string, for example, throws here rather than giving a silent
        /// false.
        /// </summary>
        private void CheckChildrenSameType(TreeNode node, IContext context)
        {
            // Both operands are resolved here and again by the caller, so each side is evaluated
            // twice per comparison.
            if ((Resolve(node.Children[0], context).GetType() != Resolve(node.Children[1], context).GetType()))
            {
                throw new ApplicationException("Equality operands must be of the same type.");
            }
        }

        /// <summary>
        /// Literals return their stored value; all other results come from dynamic operators, so
        /// operand types are checked only at run time.
        /// </summary>
        private dynamic Resolve(TreeNode node, IContext context)
        {
            switch (node.NodeType)
            {
                case NodeType.Boolean:
                case NodeType.String:
                case NodeType.Number:
                    return node.Value;
                case NodeType.Or:
                    dynamic or_left_side_value = Resolve(node.Children[0], context);

                    // With dynamic operands, || and && still short-circuit: the right side is
                    // resolved only when the left does not already decide the result.
                    return or_left_side_value || Resolve(node.Children[1], context);
                case NodeType.And:
                    dynamic and_left_side_value = Resolve(node.Children[0], context);

                    return and_left_side_value && Resolve(node.Children[1], context);
                case NodeType.Equal:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) == Resolve(node.Children[1], context);
                case NodeType.NotEqual:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) != Resolve(node.Children[1], context);
                case NodeType.GreaterThan:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) > Resolve(node.Children[1], context);
                case NodeType.GreaterThanEqual:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) >= Resolve(node.Children[1], context);
                case NodeType.LessThan:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) < Resolve(node.Children[1], context);
                case NodeType.LessThanEqual:
                    CheckChildrenSameType(node, context);
                    return Resolve(node.Children[0], context) <= Resolve(node.Children[1], context);
                case NodeType.Not:
                    return !Resolve(node.Children[0], context);
                case NodeType.Variable:
                    return ResolveVariable(context, node);
                default:
                    throw new ApplicationException(String.Format("Unsupported node {0}", node.NodeType));
            }
        }

        /// <summary>
        /// Appends each child's output in tree order; any node kind other than text, variable, loop
        /// or condition throws.
        /// </summary>
        private void Merge(IContext context, StringBuilder result, TreeNode node)
        {
            foreach (var child in node.Children)
            {
                switch (child.NodeType)
                {
                    case NodeType.Text:
                        result.Append(child.Value);
                        break;
                    case NodeType.Variable:
                        MergeVariable(context, result, child);
                        break;
                    case NodeType.For:
                        MergeFor(context, result, child);
                        break;
                    case NodeType.If:
                        MergeIf(context, result, child);
                        break;
                    default:
                        throw new ApplicationException("Unknown node type " + child.NodeType);
                }
            }
        }

        private void MergeIf(IContext context, StringBuilder result, TreeNode child)
        {
            var if_condition = child.Children[0];
            // The condition must resolve to a bool; a non-bool value fails at run time on the
            // dynamic conversion.
            if (Resolve(if_condition, context))
            {
                Merge(context, result, child.Children[1]);
            }
            else
            {
                // The else branch is optional, so an If node with only two children writes nothing
                // when the condition is false.
                if (child.Children.Count >= 3)
                    Merge(context, result, child.Children[2]);
            }
        }

        private void MergeFor(IContext context, StringBuilder result, TreeNode child)
        {
            var variableName = child.Children[0].Value;
            // The named value must be enumerable, and a loop over an empty collection writes
            // nothing.
            var collection = context.GetValue(child.Children[1].Value);
            foreach (var item in collection)
            {
                // Each item gets a fresh scope over the outer one, so the loop variable never
                // leaks to later items or to text after the loop.
                var newContext = new Context(context);
                newContext.SetValue(variableName, item);
                Merge(newContext, result, child.Children[2]);
            }
        }

        private void MergeVariable(IContext context, StringBuilder result, TreeNode variableNode)
        {
            result.Append(ResolveVariable(context, variableNode));
        }
    }
}
