using System.IO;
using System.Xml;

namespace Support
{
	/// <summary>
	/// Reads a single UTC date attribute from the root element of an XML document.
	/// </summary>
	class ViewDateReader : XmlAttributeParser
	{
		/// <summary>
		/// b is the required root element name, c the attribute; a different root throws, and input
		/// with no element throws.
		/// </summary>
		public static System.DateTime ReadDate(TextReader a, string b, string c)
		{
			using (XmlReader reader = XmlReader.Create(a))
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == b)
							return ReadDateValue(reader, c);
						else
							throw new System.ApplicationException(StringTable.GetString(86710) + reader.Name + StringTable.GetString(86689) + b);
					}
				}
			}

			throw new System.ApplicationException(StringTable.GetString(85024) + b);
		}

		private static System.DateTime ReadDateValue(XmlReader a, string b)
		{
			// Returned when the attribute is missing.
			System.DateTime c = new System.DateTime(1, 1, 1, 1, 1, 1, System.DateTimeKind.Utc);

			if (XmlAttributeParser.HasAttribute(a, b))
				c = XmlAttributeParser.ReadUtcDateAttribute(a, b);

			return c;
		}
	}
}
