/*
 * Parses recent-databases XML from a caller-supplied StreamReader and feeds each stored path into
 * the RecentDatabases instance given at construction. Read walks the document and passes the root
 * element to ReadRoot. ReadRoot passes the list element to ReadRecentDatabases, which calls
 * AppendRecent once per database element, in document order. Element and attribute names come from
 * the public static fields of RecentDatabasesXmlWriter, so this reader accepts the layout that
 * writer emits. An unexpected element name, or a database element without its path attribute,
 * raises ApplicationException.
 */
using System;
using System.IO;
using System.Xml;

namespace Support
{
	internal class RecentDatabasesXmlReader : XmlAttributeParser
	{
		private StreamReader reader;
		private RecentDatabases recentDatabases;

		public RecentDatabasesXmlReader(StreamReader reader, RecentDatabases recentDatabases)
		{
			this.reader = reader;
			this.recentDatabases = recentDatabases;
		}


		/// <summary>
		/// Read application settings.
		/// </summary>
		public void Read()
		{
			// With default settings the XmlReader does not close the caller's StreamReader when it
			// is disposed.
			using (XmlReader xmlReader = XmlReader.Create(reader))
			{
				while (xmlReader.Read())
				{
					if (xmlReader.NodeType == XmlNodeType.Element)
					{
						if (xmlReader.Name == RecentDatabasesXmlWriter.RootElementName)
						{
							ReadRoot(xmlReader);
						}
						else
						{
							throw new ApplicationException(StringTable.GetString(86710) + xmlReader.Name + StringTable.GetString(86689) + RecentDatabasesXmlWriter.RootElementName);
						}
					}
				}
			}
		}

		private void ReadRoot(XmlReader xmlReader)
		{
			// A self-closed root has no end tag and no list - quick exit
			if (xmlReader.IsEmptyElement)
			{
				return;
			}

			// The loop stops only on the root's own end tag; nested end tags, such as the list's,
			// fall through and reading goes on.
			while (!(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == RecentDatabasesXmlWriter.RootElementName))
			{
				xmlReader.Read();

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					if (xmlReader.Name == RecentDatabasesXmlWriter.RecentDatabasesElementName)
					{
						ReadRecentDatabases(xmlReader);
					}
					else
					{
						throw new ApplicationException(StringTable.GetString(86710) + xmlReader.Name + StringTable.GetString(86205) + RecentDatabasesXmlWriter.RecentDatabasesElementName + StringTable.GetString(87038));
					}
				}
			}
		}

		private void ReadRecentDatabases(XmlReader xmlReader)
		{
			// If this element is empty then there are no values - quick exit
			if (xmlReader.IsEmptyElement)
			{
				return;
			}

			// The loop starts on the list's start tag, so the first Read moves to its first child;
			// database end tags don't match the list name and are passed over.
			while (!(xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == RecentDatabasesXmlWriter.RecentDatabasesElementName))
			{
				xmlReader.Read();

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					if (xmlReader.Name == RecentDatabasesXmlWriter.DatabaseElementName)
					{
						string fileName;
						if (HasAttribute(xmlReader, RecentDatabasesXmlWriter.PathAttributeName))
						{
							fileName = ReadAttribute(xmlReader, RecentDatabasesXmlWriter.PathAttributeName);
						}
						else
						{
							throw new ApplicationException(RecentDatabasesXmlWriter.PathAttributeName + StringTable.GetString(87001) + RecentDatabasesXmlWriter.DatabaseElementName + StringTable.GetString(86984));
						}

						recentDatabases.AppendRecent(fileName);
					}
					else
					{
						throw new ApplicationException(StringTable.GetString(86710) + xmlReader.Name + StringTable.GetString(86689) + RecentDatabasesXmlWriter.DatabaseElementName);
					}
				}
			}
		}
	}
}
