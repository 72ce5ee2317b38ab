/*
 * Property grid editor that edits a template string in TemplateEditor. The editor switches to
 * multi-line when the property has MultiLineAttribute. OK returns the edited text and Cancel
 * returns the value passed in.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SDK.Attributes;

namespace SDK.TypeEditors
{
  /// <summary>
  /// Edits a template string in the TemplateEditor; multi-line when the property has [MultiLine].
  /// </summary>
  public class TemplateTypeEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      using (var editor = new TemplateEditor())
      {
        // A null or non-string value opens the editor empty.
        editor.templateTextBox.Text = value as string ?? "";
        // Multi-line is set only when a property descriptor is present and carries the attribute;
        // otherwise the editor keeps its default layout.
        if (context != null && context.PropertyDescriptor != null &&
            context.PropertyDescriptor.Attributes.OfType<MultiLineAttribute>().Any())
          editor.SetMultiLine();
        var editorService = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
        // The editor service shows the editor on behalf of the property grid; without one, the
        // editor is shown as a plain modal dialog.
        var result = editorService != null ? editorService.ShowDialog(editor) : editor.ShowDialog();
        return result == DialogResult.OK ? editor.templateTextBox.Text : value;
      }
    }
  }
}
