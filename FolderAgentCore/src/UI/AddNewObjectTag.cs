/*
 * Declares an empty public class whose constructor does nothing.
 */
using System.Windows.Forms;
using FolderAgentCore.Helpers;
using SDK;

namespace FolderAgentCore.UI
{
    public class AddNewObjectTag
    {
        public AddNewObjectTag()
        {
        }
    }
}
