/*
 * Converts objects to and from XML text with XmlSerializer, using the compile-time type T. Every
 * failure is wrapped in a generic Exception with an Italian message and the original as
 * InnerException.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

namespace DichiarazioniOfflineWPF2017
{
  public static class XMLUtils
  {
    /// <summary>
    /// Extension method that writes indented XML without an XML declaration. A null value gives an
    /// empty string rather than an exception.
    /// </summary>
    public static string ObjToXml<T>(this T value)
    {
      if (value == null)
        return string.Empty;

      try
      {
        // The serializer uses typeof(T), not the value's runtime type, so a derived instance
        // passed as its base type is serialized against the base type.
        var serializer = new XmlSerializer(typeof(T));
        var settings = new XmlWriterSettings
        {
          Encoding = new UTF8Encoding(false),
          Indent = true,
          OmitXmlDeclaration = true
        };

        var sw = new StringWriter();
        using (var writer = XmlWriter.Create(sw, settings))
        {
          serializer.Serialize(writer, value);
          return sw.ToString();
        }
      }
      catch (Exception Ex)
      {
        throw new Exception("Si è verificato un erore in fase di serializzazione dell'oggetto.", Ex);
      }
    }
    
    /// <summary>
    /// Unlike ObjToXml, this output keeps the XML declaration, with StringWriter's utf-16 encoding
    /// named in it, and it is not indented by any settings here.
    /// </summary>
    public static string Serialize<T>(T obj)
    {
      try
      {
        StringBuilder sb = new StringBuilder();

        using (StringWriter stringWriter = new StringWriter(sb))
        {
          XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
          xmlSerializer.Serialize(stringWriter, obj);
          return sb.ToString();
        }
      }
      catch (Exception Ex)
      {
        throw new Exception("Si è verificato un erore in fase di serializzazione dell'oggetto.", Ex);
      }
    }

    /// <summary>
    /// A null string makes the StringReader constructor throw inside the try, so it is wrapped like
    /// malformed XML or XML that does not match T.
    /// </summary>
    public static T XmlToObj<T>(string xml)
    {
      try
      {
        using (var sr = new StringReader(xml))
        {
          var serializer = new XmlSerializer(typeof(T));
          return (T)serializer.Deserialize(sr);
        }
      }
      catch (Exception Ex)
      {
        throw new Exception("Si è verificato un erore in fase di deserializzazione dell'oggetto.", Ex);
      }
    }
  }
}
