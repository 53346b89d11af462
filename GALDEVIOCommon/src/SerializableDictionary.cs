/*
 * Extends Dictionary so that XmlSerializer can read and write it. Each entry becomes an item
 * element holding a key element and a value element. Each key and value is written by an
 * XmlSerializer for its own type. The enclosing element, named dictionary when this is the root,
 * is written around WriteXml's output and consumed at the end of ReadXml.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace GALDEVIOCommon
{
    [Serializable]
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>: Dictionary<TKey, TValue>, IXmlSerializable
    {
        public SerializableDictionary() : base() {}
        public SerializableDictionary(Dictionary<TKey, TValue> other) : base(other) { }
        /// <summary>
        /// Needed because Dictionary implements ISerializable; binary deserialization of this
        /// [Serializable] subclass calls this constructor.
        /// </summary>
        protected SerializableDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads item/key/value elements until the closing wrapper tag or the end of input. An
        /// empty wrapper such as &lt;dictionary /&gt; is consumed by the first Read and adds
        /// nothing. A repeated key makes Add throw ArgumentException, and existing entries are
        /// kept.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            
            XmlSerializer keySerializer    = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer  = new XmlSerializer(typeof(TValue));

            bool wasEmpty = reader.IsEmptyElement;

            reader.Read();
            if (wasEmpty) return;

            while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.NodeType != System.Xml.XmlNodeType.None)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                this.Add(key, value);

                reader.ReadEndElement();
                
                reader.MoveToContent();
            }

            if (reader.NodeType != System.Xml.XmlNodeType.None)
            {
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes entries in enumeration order with no wrapper element, in the exact nesting
        /// ReadXml expects.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (TKey key in this.Keys)
            {

                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

        }
        #endregion
    }
}
