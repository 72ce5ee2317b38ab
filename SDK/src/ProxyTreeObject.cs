/*
 * Wraps any ITreeObject so that XmlSerializer can handle it. Title, Children and Icon pass
 * straight through to Child, so they throw NullReferenceException while Child is null. WriteXml
 * puts the child's full type name in a "type" attribute and writes the child with a serialiser for
 * that exact type. ReadXml reads that attribute, finds the type in
 * ObjectDiscovery.TypeLookupDictionary and deserialises the inner element with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SDK
{
    /// <summary>
    /// Holds a tree object of any plug-in type as Child, so that a list of them serialises to XML
    /// and back: the child is written under its type name, which ObjectDiscovery turns back into
    /// the type.
    /// </summary>
    public class ProxyTreeObject : ITreeObject, IXmlSerializable
    {
        /// <summary>
        /// This stays null after the parameterless constructor, which is the one XmlSerializer
        /// uses.
        /// </summary>
        public ITreeObject Child { get; set; }

        public ProxyTreeObject()
        {
        }

        public ProxyTreeObject(ITreeObject child)
        {
            Child = child;
        }

        public string Title
        {
            get { return Child.Title; }
            set { Child.Title = value; }
        }

        public List<ProxyTreeObject> Children
        {
            get { return Child.Children; }
            set { Child.Children = value; }
        }

        public Image Icon
        {
            get { return Child.Icon; }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var typeName = reader.GetAttribute("type");
            // An empty element holds no child, so the reader steps past it and Child stays null.
            // This happens before the type name is checked, so an empty element with an unknown
            // type is accepted.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            Type type;
            // A missing type attribute, or a name ObjectDiscovery didn't find, stops the read with
            // an exception.
            if (typeName == null || !ObjectDiscovery.TypeLookupDictionary.TryGetValue(typeName, out type))
            {
                throw new ApplicationException("Unknown tree object type " + typeName);
            }
            reader.ReadStartElement();
            reader.MoveToContent();
            // The MoveToContent calls on either side skip whitespace and comments, so the reader
            // is on the child's start tag and then on the proxy's end tag.
            Child = (ITreeObject)new XmlSerializer(type).Deserialize(reader);
            reader.MoveToContent();
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var type = Child.GetType();
            writer.WriteAttributeString("type", type.FullName);
            var namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serialiser from adding xsi
            // and xsd declarations to the child element.
            namespaces.Add("", "");
            new XmlSerializer(type).Serialize(writer, Child, namespaces);
        }
    }
}
