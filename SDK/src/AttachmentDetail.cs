using System;
using System.Collections.Generic;
using System.IO;

namespace SDK
{
    /// <summary>
    /// One file handed to an action by an attachment source; disposing it closes its stream.
    /// </summary>
    public class AttachmentDetail : IDisposable
    {
        public string ContentType { get; set; }
        public string Name { get; set; }
        public Stream Stream { get; set; }
        public string OriginalPath { get; set; }

        public void Dispose()
        {
            if (Stream != null)
                Stream.Dispose();
        }
    }

    /// <summary>
    /// A list that disposes its items when it is disposed.
    /// </summary>
    public class DisposableList<T> : List<T>, IDisposable where T : IDisposable
    {
        public DisposableList(IEnumerable<T> items) : base(items)
        {
        }

        public void Dispose()
        {
            ForEach(item => item.Dispose());
        }
    }
}
