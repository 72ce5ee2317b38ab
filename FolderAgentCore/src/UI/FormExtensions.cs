/*
 * Replaces a form's caption with the SDK's versioned display text for it.
 */
using System.Windows.Forms;

namespace FolderAgentCore.UI
{
  public static class FormExtensions
  {
    public static void SetTextBasedOnVersion(this Form form)
    {
      form.Text = SDK.VersionInformation.GetDisplayedVersion(form.Text);
    }
  }
}
