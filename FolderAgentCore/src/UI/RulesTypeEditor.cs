/*
 * Property-grid editor for Rules values. It opens RulesForm as a modal dialog on a clone, so
 * Cancel leaves the original untouched, and returns the edited copy only on OK. A value that is
 * not Rules throws. Without an editor service, the value comes back unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using SDK;

namespace FolderAgentCore.UI
{
  /// <summary>
  /// An editor for the Rules type.
  /// </summary>
  class RulesTypeEditor : UITypeEditor
  {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      var rules = value as Rules;
      if (rules == null)
      {
        throw new ApplicationException("Value not Rules");
      }
      var editorService = provider.GetService(typeof (IWindowsFormsEditorService)) as IWindowsFormsEditorService;
      if (editorService == null)
      {
        return rules;
      }
      var form = new RulesForm {Rules = rules.Clone()};
      if (editorService.ShowDialog(form) == System.Windows.Forms.DialogResult.OK)
      {
        return form.Rules;
      }
      return rules;
    }

    /// <summary>
    /// Modal makes the grid offer a button that opens EditValue.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }
  }
}
