/*
 * Property grid editor that opens the folder browser at the current path. It returns the chosen
 * folder, or the value passed in if the dialog is cancelled.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SDK.TypeEditors
{
  /// <summary>
  /// Picks a folder path with the folder browser.
  /// </summary>
  public class FolderTypeEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // A null or non-string value opens the browser with no folder selected.
      using (var dialog = new FolderBrowserDialog { SelectedPath = value as string ?? "" })
      {
        return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : value;
      }
    }
  }
}
