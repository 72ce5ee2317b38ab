/*
 * Edits a List<CommonTemplate> in a modal dialog. The pairs are shown as Key=Value text, one per
 * line, and on OK that text is parsed into a new list; otherwise the original list is returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;

namespace SDK.TypeEditors
{
    public class CommonTemplatesTypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var valueList = value as List<CommonTemplate>;

            if (valueList == null)
            {
                throw new ApplicationException("Value not List<CommonTemplate>");
            }

            // get the editor service.
            var editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            // Without the editor service no dialog can be shown, so the value is returned
            // unchanged.
            if (editorService == null) { return valueList; }

            // Create the form.
            using var commonTemplatesForm = new CommonTemplatesForm { keyValueTextBox = { Text = string.Join(Environment.NewLine, valueList) } };

            // Show the form.
            if (commonTemplatesForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Blank lines are dropped and each line is split at its first '=' only, so "a=b=c"
                // gives Key "a" and Value "b=c"; lines with no '=' are discarded.
                return commonTemplatesForm.keyValueTextBox.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split(new[] { '=' }, 2)).Where(splitLine => splitLine.Count() == 2).Select(splitLine => new CommonTemplate { Key = splitLine[0], Value = splitLine[1] }).ToList();
            }
            return valueList;
        }

        //Allows you to choose the UI for this Type.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
