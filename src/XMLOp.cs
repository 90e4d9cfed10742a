/*
 * Thin wrappers around XmlSerializer. One writes an object to a file; three read one back from a
 * file or a string and return it as object or List<T> for the caller to cast. Both string readers
 * set XmlResolver to null, so external DTDs and entities are not fetched while parsing.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class XMLOp
{
	public static void Serialize(object item, string path)
	{
		System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(item.GetType());
		// A StreamWriter opened on a path replaces any existing file. The finally block closes it
		// even when serialization throws, which releases the file handle.
		StreamWriter streamWriter = new StreamWriter(path);
		try
		{
			ser.Serialize(streamWriter.BaseStream, item);
		}
		finally
		{
			streamWriter.Close();		
		}
	}
	
	public static List<T> DeserializeListFromString<T>(string fileContents)
	{
		System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(List<T>));
		StringReader sr = new StringReader(fileContents);
		XmlTextReader r = new XmlTextReader(sr);
		r.XmlResolver = null;
		List<T> list = (List<T>)ser.Deserialize(r);
		sr.Close();
		return list;
	}
	
	public static object DeserializeFromXML<T>(string path)
	{
		System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(T));
		StreamReader streamReader = new StreamReader(path);
		try
		{
			return ser.Deserialize(streamReader.BaseStream);
		}
		finally
		{
			streamReader.Close();
		}
	}
	
	public static object DeserializeFromString<T>(string fileContents)
	{
		System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(T));
		StringReader sr = new StringReader(fileContents);
		XmlTextReader r = new XmlTextReader(sr);
		r.XmlResolver = null;
		object anyObj = ser.Deserialize(r);
		sr.Close();
		r.Close();
		return anyObj;
	}
}
