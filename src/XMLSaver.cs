/*
 * Saves and loads a value of the type parameter as XML through XmlSerializer, and a missing file
 * loads as the type's default value.
 */
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

public static class XMLSaver<ObjectType> {
	public static void Save (object obj, string fileName) {
		// The writer is closed in finally even when serialization fails, and serialization errors
		// are logged and rethrown.
		StreamWriter writer = new StreamWriter(fileName);
		
		try {
			XmlSerializer serializer = new XmlSerializer (typeof(ObjectType));
			serializer.Serialize(writer, obj);

		} catch (System.Runtime.Serialization.SerializationException e) {
			Debug.Log("Failed to serialize. Reason: " + e.Message);
			throw;
		} finally {
			writer.Close();
		}
	}
 
	public static ObjectType Load(string fileName) {
		if (!File.Exists(fileName))
			return default(ObjectType);
		
		StreamReader reader = new StreamReader(fileName);
		ObjectType obj;

		try {
			XmlSerializer serializer = new XmlSerializer(typeof(ObjectType));
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTD processing is turned off and no resolver is set, so the reader resolves no
			// external entities or documents while loading.
			settings.ProhibitDtd = true;
			settings.XmlResolver = null;
			XmlReader xmlReader = XmlReader.Create(reader, settings);
			obj = (ObjectType)serializer.Deserialize(xmlReader);

		} catch (System.Runtime.Serialization.SerializationException e) {
			Debug.Log("Failed to deserialize. Reason: " + e.Message);
			throw;
		} finally {
			reader.Close();
		}
		
		
		return obj;
	}
}
