using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SDK.TypeEditors
{
    /// <summary>
    /// A type editor for SFTP folders.
    /// </summary>
    public class SFTPFolderTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Permits the user to select a folder from an SFTP server.
        /// </summary>
        /// <param name="context">
        /// A <see cref = "ITypeDescriptorContext"/> that may be used to gain additional context
        /// information.
        /// </param>
        /// <param name="provider">
        /// A service provider object through which editing services may be obtained.
        ///   </param>
        /// <param name="value">The value to be edited.</param>
        /// <returns>
        /// The new value of the object. If the value of the object has not changed, this should
        /// return the same object it was passed.
        /// </returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Use the existing value as the default value, otherwise use the root folder.
            string path = value as string;
            // A null, empty or blank value, or one that is not a string, falls back to "/" so the
            // browser always has a start folder.
            path = string.IsNullOrWhiteSpace(path) ? "/" : path;

            IWindowsFormsEditorService editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            // Without the editor service no dialog can be shown, so the start path is returned
            // unchanged; a blank input therefore comes back as "/".
            if (editorService == null)
            {
                return path;
            }

            // The instance from which the editor is being spawned supplies the SFTP credentials.
            var host = (ISFTPCredentials)context.Instance;

            // Spawn the editor and use the result of the editor if OK is clicked.
            using (var browser = new SFTPBrowser(host, path))
            {
                // Any result other than OK, such as Cancel, keeps the original path, which this
                // method's contract requires when nothing changed.
                if (editorService.ShowDialog(browser) == DialogResult.OK)
                {
                    // The browser is disposed when the using block ends, so its path is read here,
                    // inside the block.
                    path = browser.Path;
                }
            }

            return path;
        }

        /// <summary>Gets the type of the edit style.</summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> that may be used to gain additional context information.
        /// </param>
        /// <returns>
        /// <see cref="UITypeEditorEditStyle.Modal"/>.
        /// </returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
