using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Cane;

namespace SDK
{
    /// <summary>
    /// A node of a monitor's tree: a monitor, an action or an attachment source.
    /// </summary>
    public interface ITreeObject
    {
        string Title { get; set; }
        List<ProxyTreeObject> Children { get; set; }
        Image Icon { get; }
    }

    public interface IAction : ITreeObject
    {
        void Run(IContext scope);
    }

    /// <summary>
    /// An action that Runner runs again, as its Retry says, when it throws.
    /// </summary>
    public interface IRetryableAction : IAction, IValidate
    {
        Retry Retry { get; set; }
    }

    public interface IMonitor
    {
        void Start(Mutex mutex, IContext scope);
        void Stop();
        void Interrupt();
    }

    public interface IMonitorWithBasePath
    {
        string Folder { get; set; }
    }

    public interface IAttachments
    {
        IEnumerable<AttachmentDetail> GetAttachments(IContext scope);
    }

    public interface IValidate
    {
        /// <summary>
        /// Null when the settings are valid, otherwise the message for the user.
        /// </summary>
        string Validate();
    }

    public interface IInitialisableTreeObject
    {
        /// <summary>
        /// Called when the object is added; false when the user cancelled.
        /// </summary>
        bool Initialise(Form form);
    }

    public interface IEditableTreeObject : IComponent
    {
        void Edit(Form form);
    }

    public interface IHasID
    {
        Guid Guid { get; set; }
    }

    public interface IDeletableDatabase
    {
        void DeleteDatabase();
    }

    public interface ICheckForExistingFiles
    {
        void CheckForExistingFiles();
    }

    public interface IFormWithTreeView
    {
        TreeView GetTreeView();
    }

    public interface IFormWithPropertyGrid
    {
        void RefreshPropertyGridSelectedObject();
    }
}
