/*
 * Lets a dictionary round-trip through XmlSerializer as a list of item elements holding key and
 * value text. WriteXml writes the items inside the element the serializer has already opened.
 * ReadXml consumes that element and rebuilds each pair through Convert.ChangeType, so only key and
 * value types it can build from a string read back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace DataPortal
{
    /// <summary>
    /// A dictionary XmlSerializer can write: each pair becomes &lt;item&gt;&lt;key/&gt;&lt;value/&gt;&lt;/item&gt;.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool bEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            // An empty wrapper element has no end tag, so returning here skips the final
            // ReadEndElement, which would otherwise fail.
            if (bEmpty)
                return;
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                string sKey = reader.ReadElementContentAsString("key", reader.NamespaceURI);
                string sValue = reader.ReadElementContentAsString("value", reader.NamespaceURI);
                // A key that appears twice in the XML makes Add throw.
                Add((TKey)Convert.ChangeType(sKey, typeof(TKey)), (TValue)Convert.ChangeType(sValue, typeof(TValue)));
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<TKey, TValue> kv in this)
            {
                writer.WriteStartElement("item");
                writer.WriteElementString("key", Convert.ToString(kv.Key));
                writer.WriteElementString("value", Convert.ToString(kv.Value));
                writer.WriteEndElement();
            }
        }
    }
}
