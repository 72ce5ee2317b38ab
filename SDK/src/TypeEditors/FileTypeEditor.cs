/*
 * Property grid editor that opens an open-file dialog set to the current path. When the property
 * has PathFilter and PathDescription attributes, they supply the dialog's filter and title. A
 * cancelled dialog returns the value passed in.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using SDK.Attributes;

namespace SDK.TypeEditors
{
  /// <summary>
  /// Picks a file path; the property's [PathFilter] and [PathDescription] give the filter and title.
  /// </summary>
  public class FileTypeEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // A null or non-string value starts the dialog with no file name.
      using (var dialog = new OpenFileDialog { FileName = value as string ?? "" })
      {
        // Without a context, for example outside a property grid, the dialog keeps its default
        // filter and title.
        if (context != null && context.PropertyDescriptor != null)
        {
          var filter = context.PropertyDescriptor.Attributes.OfType<PathFilterAttribute>().FirstOrDefault();
          if (filter != null)
            dialog.Filter = filter.Filter;
          var description = context.PropertyDescriptor.Attributes.OfType<PathDescriptionAttribute>().FirstOrDefault();
          if (description != null)
            dialog.Title = description.Description;
        }
        // The value passed in comes back unchanged when the dialog isn't confirmed with OK.
        return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : value;
      }
    }
  }
}
