using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

public class SerializableDictionary<TKey, TValue> : 
	Dictionary<TKey, TValue>, IXmlSerializable
{
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the SerializableDictionary class
	/// </summary>
	public SerializableDictionary()
	{
	}

	#endregion

	#region IXmlSerializable Members

	/// <summary>
	/// This method is reserved and should not be used. When implementing
	/// the IXmlSerializable interface, you should return null (Nothing 
	/// in Visual Basic) from this method, and instead, if specifying a custom 
	/// schema is required, apply the 
	/// <see cref="XmlSchemaProviderAttribute"/> to the class.
	/// </summary>
	/// <returns>
	/// An <see cref="XmlSchema"/> that describes the XML representation of the
	/// object that is produced by the 
	/// <see cref="System.Xml.Serialization.IXmlSerializable.WriteXml"/> method
	/// and consumed by the 
	/// <see cref="IXmlSerializable.ReadXml"/> method.
	/// </returns>
	public XmlSchema GetSchema()
	{
		return null;
	}

	/// <summary>
	/// Generates an object from its XML representation.
	/// </summary>
	/// <param name="reader">
	/// The <see cref="XmlReader"/> stream from which the object is deserialized
	/// </param>
	public void ReadXml(XmlReader reader)
	{
		bool isEmptyElement = reader.IsEmptyElement;
		reader.Read();

		if (isEmptyElement) {
			return;
		}

		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		// Expects repeated KeyValuePair elements, each holding Key then Value in that order. The
		// loop ends at the dictionary's own end element, which the last line consumes.
		while (reader.NodeType != XmlNodeType.EndElement) {
			reader.ReadStartElement("KeyValuePair");

			reader.ReadStartElement("Key");
			var key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();

			reader.ReadStartElement("Value");
			var value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();

			reader.ReadEndElement();

			// Add throws on a duplicate key, so a file with a repeated key fails to load.
			this.Add(key, value);
			reader.MoveToContent();
		}

		reader.ReadEndElement();
	}

	/// <summary>
	/// Converts an object into its XML representation.
	/// </summary>
	/// <param name="writer">
	/// The <see cref="XmlWriter"/> stream to which the object is serialized.
	/// </param>
	public void WriteXml(XmlWriter writer)
	{
		XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
		XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

		foreach (TKey key in this.Keys) {
			writer.WriteStartElement("KeyValuePair");

			writer.WriteStartElement("Key");
			keySerializer.Serialize(writer, key);
			writer.WriteEndElement();

			writer.WriteStartElement("Value");
			valueSerializer.Serialize(writer, this[key]);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}
	}
	#endregion
}
