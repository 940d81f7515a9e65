/*
 * Every helper builds a new XmlSerializer for T and runs it over a reader or writer that its using
 * block closes. DeserialiseFromTextAsset goes through FromString, so an asset's text parses just
 * as the same string would.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

// Reads and writes the game's data as XML.
public static class Serialization
{
    public static T DeserialiseFromTextAsset<T>(TextAsset asset)
    {
        return FromString<T>(asset.text);
    }

    public static T FromFile<T>(string path)
    {
        using (StreamReader reader = new StreamReader(path))
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }

    public static T FromString<T>(string text)
    {
        using (StringReader reader = new StringReader(text))
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }

    public static string ObjectToString<T>(T obj)
    {
        using (StringWriter writer = new StringWriter())
        {
            new XmlSerializer(typeof(T)).Serialize(writer, obj);
            // The XML comes from a StringWriter, so its declaration names utf-16 as the encoding.
            return writer.ToString();
        }
    }

    public static void ToFile<T>(T obj, string path)
    {
        // This StreamWriter constructor overwrites any file already at path rather than appending
        // to it.
        using (StreamWriter writer = new StreamWriter(path))
        {
            new XmlSerializer(typeof(T)).Serialize(writer, obj);
        }
    }
}
