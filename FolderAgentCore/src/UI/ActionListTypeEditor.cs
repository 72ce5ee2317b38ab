/*
 * Supplies a modal editor for tree-object property values. It opens a ConfigurationForm on a deep
 * clone of the value. Only when the dialog returns OK does it wrap the first tree node, converted
 * back to a tree object, in a new ProxyTreeObject. Any other result returns the original value
 * unchanged.
 */
using SDK;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace FolderAgentCore.UI
{
    public class ActionListTypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var list = value as ITreeObject;
            if (!(value is ITreeObject)) throw new ApplicationException("Expected to edit a tree object");

            // Editing a clone keeps a cancelled dialog from altering the original value.
            using (var f = new ConfigurationForm(list.DeepClone()))
            {
                f.Text = "Actions";
                f.Load += OffsetFromParent;
                if (f.ShowDialog() == DialogResult.OK)
                {
                    return new ProxyTreeObject(f.treeView.Nodes[0].ToTreeObject());
                }
            }
            return value;
        }

        private static void OffsetFromParent(object sender, EventArgs e)
        {
            var f = (Form)sender;
            // Once loaded, the dialog shifts 32 pixels down and right from where it would open.
            f.Top += 32;
            f.Left += 32;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) =>
            UITypeEditorEditStyle.Modal;
    }
}
