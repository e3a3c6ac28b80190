// Stand-in for the outside library BLSoft (written from its callers, not the original).
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BLSoft
{
	/// <summary>
	/// XML reading and writing through XmlSerializer.
	/// </summary>
	public static class XmlHelper
	{
		/// <summary>
		/// Reads an object of type T from an XML file. A missing file gives the default of T; a
		/// file that is not XML of type T throws InvalidOperationException.
		/// </summary>
		public static T Deserialize<T>(string path)
		{
			if (!File.Exists(path))
			{
				return default(T);
			}

			using (var stream = File.OpenRead(path))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
			}
		}

		/// <summary>
		/// Writes obj as XML text. Returns false, with xml null, when obj cannot be serialized.
		/// </summary>
		public static bool SerializeToString<T>(T obj, out string xml)
		{
			try
			{
				using (var writer = new StringWriter())
				{
					new XmlSerializer(typeof(T)).Serialize(writer, obj);
					xml = writer.ToString();
					return true;
				}
			}
			catch (InvalidOperationException ex)
			{
				ErrorLog.Log("XmlHelper.SerializeToString", ex);
				xml = null;
				return false;
			}
		}

		/// <summary>
		/// Reads an object of type T from XML text. Returns the default of T for text that is not
		/// XML of type T.
		/// </summary>
		public static T DeserializeFromString<T>(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return default(T);
			}

			try
			{
				using (var reader = new StringReader(xml))
				{
					return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
				}
			}
			catch (InvalidOperationException)
			{
				return default(T);
			}
		}

		/// <summary>
		/// Writes obj as UTF-8 XML (without byte order mark) to the stream, indented when indent is
		/// true, and leaves the stream open. Each element's attributes stay on its start tag's line.
		/// </summary>
		public static bool SerializeToStream(object obj, Stream stream, bool indent)
		{
			var settings = new XmlWriterSettings
			{
				Encoding = new UTF8Encoding(false),
				Indent = indent,
				CloseOutput = false
			};

			try
			{
				using (var writer = XmlWriter.Create(stream, settings))
				{
					new XmlSerializer(obj.GetType()).Serialize(writer, obj);
				}
				return true;
			}
			catch (InvalidOperationException ex)
			{
				ErrorLog.Log("XmlHelper.SerializeToStream", ex);
				return false;
			}
		}
	}
}
