/*
 * Holds one key/value pair, stored as XML attributes and printed as Key=Value.
 */
using System.Xml.Serialization;

namespace SDK
{
    public class CommonTemplate
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        public override string ToString()
        {
            return Key + "=" + Value;
        }
    }
}
