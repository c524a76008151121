/*
 * Writes an object graph to a file with the .NET binary formatter and reads it back, returning
 * null when the file is absent.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class BinarySaver {
	public static void Save (object obj, string fileName) {
		FileStream stream = new FileStream(fileName, FileMode.Create);
		
		BinaryFormatter formatter = new BinaryFormatter();

		// The stream is closed in finally whether or not serialization fails, and serialization
		// errors are logged and then rethrown to the caller.
		try {
			formatter.Serialize(stream, obj);
		} catch (System.Runtime.Serialization.SerializationException e) {
			Debug.Log("Failed to serialize. Reason: " + e.Message);
			throw;
		} finally {
			stream.Close();
		}
	}
 
	public static object Load(string fileName) {
		// A missing file gives null rather than an exception.
		if (!File.Exists(fileName))
			return null;
		
		FileStream stream = new FileStream(fileName, FileMode.Open);
		object obj = null;

		try {
			BinaryFormatter formatter = new BinaryFormatter();
			obj = formatter.Deserialize(stream);

		} catch (System.Runtime.Serialization.SerializationException e) {
			Debug.Log("Failed to deserialize. Reason: " + e.Message);
			throw;
		} finally {
			stream.Close();
		}
		
		
		return obj;
	}
}
