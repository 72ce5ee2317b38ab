/*
 * Extension methods that turn tree objects into XML and back through ProxyTreeObject, make copies
 * by that round trip, and read a tree object's class attributes for its child rules, display name
 * and description. A copy holds only what XmlSerializer writes, and every type in it must be in
 * ObjectDiscovery's map for the read back to work. Attribute lookups look through a proxy to the
 * type of its child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SDK.Attributes;

namespace SDK
{
    public static class TreeObjectExtensions
    {
        /// <summary>
        /// Built once and shared by ToXML and ToTreeObject; the root type is always
        /// ProxyTreeObject.
        /// </summary>
        private static readonly XmlSerializer ProxySerializer = new XmlSerializer(typeof(ProxyTreeObject));

        public static string ToXML(this ITreeObject treeObject)
        {
            // A proxy is written as it is, so it isn't wrapped a second time; any other object
            // gets a new wrapper.
            var proxy = treeObject as ProxyTreeObject ?? new ProxyTreeObject(treeObject);
            using (var writer = new StringWriter())
            {
                ProxySerializer.Serialize(writer, proxy);
                return writer.ToString();
            }
        }

        public static ITreeObject ToTreeObject(this string xml)
        {
            using (var reader = new StringReader(xml))
            {
                // Returns the unwrapped child, so a proxy that goes through ToXML and back comes
                // out as its inner object. An empty proxy element gives null.
                return ((ProxyTreeObject)ProxySerializer.Deserialize(reader)).Child;
            }
        }

        public static ITreeObject DeepClone(this ITreeObject treeObject)
        {
            // Children are copied as well, because they are serialised as part of the object.
            return treeObject.ToXML().ToTreeObject();
        }

        /// <summary>
        /// A copy of the object with its settings but none of its children.
        /// </summary>
        public static ITreeObject ShallowClone(this ITreeObject treeObject)
        {
            // The children are removed while the copy is made and put back in the finally block,
            // even if serialising throws. The original gets back the same list object it had.
            var children = treeObject.Children;
            // An object with null Children is copied as it is.
            if (children != null)
                treeObject.Children = new List<ProxyTreeObject>();
            try
            {
                return treeObject.DeepClone();
            }
            finally
            {
                treeObject.Children = children;
            }
        }

        public static TreeObjectChildType GetChildType(this ITreeObject treeObject)
        {
            var attribute = GetAttribute<ChildTypeAttribute>(treeObject);
            // A class without ChildTypeAttribute, or with it only on a base class, is treated as
            // taking no children.
            return attribute == null ? TreeObjectChildType.NoChildren : attribute.ChildType;
        }

        /// <summary>
        /// No attribute means no limit.
        /// </summary>
        public static int GetMaximumChildCount(this ITreeObject treeObject)
        {
            var attribute = GetAttribute<MaximumChildCountAttribute>(treeObject);
            // With no attribute the result is int.MaxValue, so a count check against it never
            // fails.
            return attribute == null ? int.MaxValue : attribute.Count;
        }

        public static int GetMinimumChildCount(this ITreeObject treeObject)
        {
            var attribute = GetAttribute<MinimumChildCountAttribute>(treeObject);
            // With no attribute the minimum is 0, so no children are required.
            return attribute == null ? 0 : attribute.Count;
        }

        public static string GetDisplayName(this ITreeObject treeObject)
        {
            var attribute = GetAttribute<DisplayNameAttribute>(treeObject);
            // Falls back to the short type name, for example a class Foo.Bar gives "Bar".
            return attribute == null ? GetObjectType(treeObject).Name : attribute.DisplayName;
        }

        public static string GetDescription(this ITreeObject treeObject)
        {
            var attribute = GetAttribute<DescriptionAttribute>(treeObject);
            return attribute == null ? "" : attribute.Description;
        }

        private static Type GetObjectType(ITreeObject treeObject)
        {
            var proxy = treeObject as ProxyTreeObject;
            return proxy != null ? proxy.Child.GetType() : treeObject.GetType();
        }

        private static T GetAttribute<T>(ITreeObject treeObject) where T : Attribute
        {
            // Inherited attributes count, and when several match, the first one returned by
            // reflection is used.
            return GetObjectType(treeObject).GetCustomAttributes(typeof(T), true).OfType<T>().FirstOrDefault();
        }
    }
}
