/*
 * Serialises the paths held by a RecentDatabases instance as indented XML on a caller-supplied
 * StreamWriter. The output is a root element wrapping one list element, which holds one database
 * element per item, each carrying its storage-form path as an attribute. RecentDatabasesXmlReader
 * also reads the public static name fields, so both sides share one layout.
 */
using System.IO;
using System.Xml;
using CymeNex.ApplicationSettings;

namespace Support
{
	internal class RecentDatabasesXmlWriter : XmlAttributeParser
	{
		private RecentDatabases recentDatabases;

		public RecentDatabasesXmlWriter(RecentDatabases recentDatabases)
		{
			this.recentDatabases = recentDatabases;
		}

		/// <summary>
		/// Serialise the user preference settings.
		/// </summary>
		public void Write(StreamWriter stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// XmlWriterSettings.CloseOutput stays at its default of false, so Close and the using
			// block leave the caller's StreamWriter open.
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartDocument();

				writer.WriteStartElement(RootElementName);
				writer.WriteStartElement(RecentDatabasesElementName);
				foreach (RecentDatabase recentDatabase in recentDatabases.Items)
				{
					WriteDatabase(writer, recentDatabase.FullPathConvertedForStorage);
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
			}
		}

		private void WriteDatabase(XmlWriter writer, string path)
		{
			writer.WriteStartElement(DatabaseElementName);
			writer.WriteAttributeString(PathAttributeName, path);
			writer.WriteEndElement();
		}
		public static string RootElementName = StringTable.GetString(112296);
		public static string RecentDatabasesElementName = StringTable.GetString(112465);
		public static string DatabaseElementName = StringTable.GetString(112455);
		public static string PathAttributeName = StringTable.GetString(112462);
	}
}
