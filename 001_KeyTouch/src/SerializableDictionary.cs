/*
 * Dictionary that serializes itself as a sequence of item elements, each holding a key element and
 * a value element. Their content comes from an XmlSerializer for TKey or TValue. ReadXml expects
 * that same shape and adds each pair to the dictionary.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Generic serializable dictionary to serialize a Hashtable object.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// This method is obsolete.
        /// </summary>
        /// <returns>Null reference.</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Initialize the specified Hashtable object.
        /// </summary>
        /// <param name="reader">XmlReader to read.</param>
        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSer = new XmlSerializer(typeof(TValue));

            // An empty element such as <KNX/> holds no items; Read moves past it and nothing is
            // added.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
            {
                return;
            }

            // Each pass reads one item, until the wrapper's end tag is reached.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSer.Deserialize(reader);
                reader.ReadEndElement();

                // Dictionary.Add throws on a duplicate key, so a repeated key in the XML stops the
                // read.
                this.Add(key, value);

                reader.ReadEndElement();
                // Skips whitespace so the loop test sees the next item or the end tag.
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag, leaving the reader after this element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Write the Hashtable.
        /// </summary>
        /// <param name="writer">Xml writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSer = new XmlSerializer(typeof(TValue));
            // Only items are written; the wrapper element around them is not written here.
            foreach (TKey key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
    }
}
