/*
 * Resizable dialog with a monospaced, multi-line text box filling the window and OK and Cancel at
 * the bottom right. Callers set and read the public textBox field directly.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SDK.TypeEditors
{
  /// <summary>
  /// A plain multi-line text box with OK and Cancel.
  /// </summary>
  public class PlainTextForm : Form
  {
    public TextBox textBox;

    public PlainTextForm()
    {
      // Return and Tab go into the text instead of moving focus or closing the dialog.
      textBox = new TextBox
      {
        Multiline = true,
        AcceptsReturn = true,
        AcceptsTab = true,
        ScrollBars = ScrollBars.Both,
        WordWrap = false,
        Font = new Font(FontFamily.GenericMonospace, 9f),
        Dock = DockStyle.Fill
      };
      var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Width = 80 };
      var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80 };
      var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(4) };
      buttons.Controls.Add(cancelButton);
      // With right-to-left flow, the first control added sits at the right edge, so Cancel is
      // rightmost and OK is to its left.
      buttons.Controls.Add(okButton);
      // The fill-docked box is added before the bottom panel, so the panel is docked first and the
      // box takes only the space left over.
      Controls.Add(textBox);
      Controls.Add(buttons);
      // With no accept button, Enter adds a new line, while Escape still cancels.
      AcceptButton = null;
      CancelButton = cancelButton;
      ClientSize = new Size(600, 400);
      MinimizeBox = false;
      MaximizeBox = true;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Edit Text";
    }
  }
}
