/*
 * Property grid editor for Interval. IntervalForm shows the number in a NumericUpDown and the unit
 * in a drop-down of every UnitOfMeasure value. On OK, its Interval property builds a new Interval
 * from those two controls; Cancel returns the value passed in. The dialog is shown through the
 * grid's editor service when the provider offers one, and as a plain modal dialog otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SDK.TypeEditors
{
  /// <summary>
  /// Edits an Interval as a number and a unit in a small dialog; OK gives a new Interval.
  /// </summary>
  public class IntervalTypeEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      // A null or non-Interval value starts from a default Interval.
      var interval = value as Interval ?? new Interval();
      using (var form = new IntervalForm(interval))
      {
        var editorService = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
        // The editor service shows the dialog on behalf of the property grid; without one, the
        // form shows itself.
        var result = editorService != null ? editorService.ShowDialog(form) : form.ShowDialog();
        return result == DialogResult.OK ? form.Interval : value;
      }
    }
  }

  class IntervalForm : Form
  {
    readonly NumericUpDown valueUpDown;
    readonly ComboBox unitComboBox;

    public Interval Interval
    {
      // Each read builds a new Interval from the controls as they stand; the number has no decimal
      // places, so casting it to int loses nothing.
      get { return new Interval((int)valueUpDown.Value, (Interval.UnitOfMeasure)unitComboBox.SelectedItem); }
    }

    public IntervalForm(Interval interval)
    {
      // Minimum and Maximum are set before Value, and a negative incoming value is raised to 0,
      // because NumericUpDown throws when Value is set outside its range.
      valueUpDown = new NumericUpDown { Minimum = 0, Maximum = int.MaxValue, Value = Math.Max(0, interval.Value), Location = new Point(12, 12), Width = 100 };
      unitComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(120, 12), Width = 120 };
      foreach (var unit in Enum.GetValues(typeof(Interval.UnitOfMeasure)))
        unitComboBox.Items.Add(unit);
      // The items are boxed enum values, so the current unit is selected by equality.
      unitComboBox.SelectedItem = interval.Unit;
      var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(84, 48), Width = 75 };
      var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(165, 48), Width = 75 };
      Controls.AddRange(new Control[] { valueUpDown, unitComboBox, okButton, cancelButton });
      AcceptButton = okButton;
      CancelButton = cancelButton;
      ClientSize = new Size(252, 84);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Interval";
    }
  }
}
