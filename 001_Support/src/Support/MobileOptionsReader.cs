using System;
using System.IO;
using System.Xml;

namespace Support
{
	/// <summary>
	/// Loader for mobile version settings.
	/// </summary>
	internal class MobileOptionsReader : XmlAttributeParser
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="textReader">Where to get load from.</param>
		/// <param name="settings">Where to store loaded settings.</param>
		public MobileOptionsReader(StreamReader textReader, MobileOptions settings)
		{
			this.textReader=textReader;
			this.settings=settings;
		}

		/// <summary>
		/// Loads the configuration information.
		/// </summary>
		public void Read()
		{
			// Any top-level element other than the root throws. LoadOptions consumes everything up
			// to the root's end tag.
			using (XmlReader reader=XmlReader.Create(textReader))
            {
				while(reader.Read())
				{
					if (reader.NodeType==XmlNodeType.Element)
					{
						if (reader.Name==MobileOptionsWriter.RootElementName)
						{
							LoadOptions(reader);
						}
						else
						{
							throw new ApplicationException(StringTable.GetString(86710)+reader.Name+StringTable.GetString(86689)+MobileOptionsWriter.RootElementName);
						}
					}
				}
            }
		}

		/// <summary>
		/// Loads options defined in the config file.
		/// </summary>
		private void LoadOptions(XmlReader reader)
		{
			// Attributes are read before the reader moves on. A missing attribute leaves the
			// current value unchanged.
			if (HasAttribute(reader, MobileOptionsWriter.EnabledAttributeName))
			{
				settings.Enabled=ReadBoolAttribute(reader, MobileOptionsWriter.EnabledAttributeName);
			}
			while(reader.Read())
			{
				// Stops at the root's end tag so that Read's loop resumes after it.
				if (reader.NodeType==XmlNodeType.EndElement && reader.Name==MobileOptionsWriter.RootElementName)
				{
					break;
				}
				if (reader.NodeType==XmlNodeType.Element)
				{
					if (reader.Name==MobileOptionsWriter.SettingsElementName)
					{
						LoadSynchroniseOptions(reader);
					}
					else
					{
						// Only the settings element may appear under the root. Any other element
						// throws.
						throw new ApplicationException(StringTable.GetString(86710)+reader.Name+StringTable.GetString(86205)+MobileOptionsWriter.SettingsElementName+StringTable.GetString(87038));
					}
				}
			}
		}

		/// <summary>
		/// Loads port and synchronise configuration information.
		/// </summary>
		private void LoadSynchroniseOptions(XmlReader reader)
		{
			// Each attribute is optional, and a missing one keeps the existing value.
			if (HasAttribute(reader, MobileOptionsWriter.PortAttributeName))
			{
				settings.Port=ReadIntAttribute(reader, MobileOptionsWriter.PortAttributeName);
			}
			if (HasAttribute(reader, MobileOptionsWriter.SyncDatabaseAttributeName))
			{
				settings.SynchroniseDatabaseSettings=ReadBoolAttribute(reader, MobileOptionsWriter.SyncDatabaseAttributeName);
			}
			if (HasAttribute(reader, MobileOptionsWriter.SyncTableAttributeName))
			{
				settings.SynchroniseTableSettings=ReadBoolAttribute(reader, MobileOptionsWriter.SyncTableAttributeName);
			}
			if (HasAttribute(reader, MobileOptionsWriter.SyncFormsAttributeName))
			{
				settings.SynchroniseForms=ReadBoolAttribute(reader, MobileOptionsWriter.SyncFormsAttributeName);
			}
			if (HasAttribute(reader, MobileOptionsWriter.SyncViewsAttributeName))
			{
				settings.SynchroniseViews=ReadBoolAttribute(reader, MobileOptionsWriter.SyncViewsAttributeName);
			}
		}

		/// <summary>
		/// Where to get load settings from.
		/// </summary>
		private StreamReader textReader;

		/// <summary>
		/// Settings to load into.
		/// </summary>
		private MobileOptions settings;
	}

}
