/*
 * Sends a native window message to a control: wParam 1 when the cursor is within 20 pixels of the
 * bottom edge, 0 when it is within 20 pixels of the top.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FolderAgentCore.UI
{
  public static class NativeMethods
  {
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    public static void Scroll(this Control control)
    {
      var localMousePos = control.PointToClient(Cursor.Position);
      // For example, with height 200 and cursor Y 185, 185 + 20 > 200, so the bottom branch runs
      // and returns. Any Y from 20 to 180 sends nothing.
      if (localMousePos.Y + 20 > control.Height)
      {
        SendMessage(control.Handle, 277, new IntPtr(1), IntPtr.Zero);
        return;
      }
      if (localMousePos.Y < 20)
      {
        SendMessage(control.Handle, 277, IntPtr.Zero, IntPtr.Zero);
      }
    }
  }
}
