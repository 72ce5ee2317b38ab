using System;
using SDK;

namespace FolderAgentCore.Helpers
{
    public static class ChildTypeExtensions
    {
        /// <summary>
        /// The interface an object must implement to be a child of this type; null for no children.
        /// </summary>
        public static Type GetRequiredInterface(this TreeObjectChildType childType)
        {
            switch (childType)
            {
                case TreeObjectChildType.Monitors:
                    return typeof(IMonitor);
                case TreeObjectChildType.Actions:
                    return typeof(IAction);
                case TreeObjectChildType.Attachments:
                    return typeof(IAttachments);
                default:
                    return null;
            }
        }
    }
}
