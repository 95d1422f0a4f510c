/*
 * Reads one UTC date attribute from the root element of an XML document without parsing the rest
 * of the document.
 */
using System.IO;
using System.Xml;

namespace Support
{
	class ViewDateReader : XmlAttributeParser
	{
		/// <summary>
		/// rootElementName is the required root element name, attributeName the attribute; a
		/// different root throws, and input with no element throws.
		/// </summary>
		public static System.DateTime ReadDate(TextReader textReader, string rootElementName, string attributeName)
		{
			using (XmlReader reader = XmlReader.Create(textReader))
			{
				// Only the first element is examined, and it either yields the date or throws.
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == rootElementName)
							return ReadDateValue(reader, attributeName);
						else
							throw new System.ApplicationException(StringTable.GetString(86710) + reader.Name + StringTable.GetString(86689) + rootElementName);
					}
				}
			}

			throw new System.ApplicationException(StringTable.GetString(85024) + rootElementName);
		}

		private static System.DateTime ReadDateValue(XmlReader reader, string attributeName)
		{
			// This value, 0001-01-01 01:01:01 UTC, is returned unchanged when the attribute is
			// absent.
			System.DateTime c = new System.DateTime(1, 1, 1, 1, 1, 1, System.DateTimeKind.Utc);

			if (XmlAttributeParser.HasAttribute(reader, attributeName))
				c = XmlAttributeParser.ReadUtcDateAttribute(reader, attributeName);

			return c;
		}
	}
}
