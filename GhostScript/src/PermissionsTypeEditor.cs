/*
 * Lets the property grid edit an integer permissions bitmap in a modal PermissionsForm, returning
 * the form's Bitmap when the user confirms.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GhostScript
{
    /// <summary>
    /// Edits the PDF permissions bitmap with the PermissionsForm.
    /// </summary>
    class PermissionsTypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without the editor service no dialog can be shown, so the value is returned
            // unchanged.
            if (editorService == null)
                return value;
            using (var form = new PermissionsForm((int)value))
            {
                // If the user cancels or closes the form, the old value is kept; the form is
                // disposed either way.
                if (editorService.ShowDialog(form) == DialogResult.OK)
                    return form.Bitmap;
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
