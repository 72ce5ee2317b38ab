/*
 * Property grid editor that edits a string in PlainTextForm, shown through the grid's editor
 * service when one is available. OK returns the edited text and Cancel returns the value passed
 * in.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SDK.TypeEditors
{
  /// <summary>
  /// Edits a string as plain multi-line text in the PlainTextForm.
  /// </summary>
  public class PlainTextTypeEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      using (var form = new PlainTextForm())
      {
        // A null or non-string value opens an empty box.
        form.textBox.Text = value as string ?? "";
        var editorService = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
        var result = editorService != null ? editorService.ShowDialog(form) : form.ShowDialog();
        // Any result other than OK, including closing the window, returns the original value.
        return result == DialogResult.OK ? form.textBox.Text : value;
      }
    }
  }
}
