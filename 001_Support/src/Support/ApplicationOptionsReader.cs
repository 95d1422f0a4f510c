/*
 * Fills an existing ApplicationOptions object from an XML settings stream, changing only the
 * values whose attributes are present, so the defaults set before loading stay in place otherwise.
 * Read finds the root element and passes it to LoadApplicationSettings. That method reads the root
 * attributes, then sends each child element by name to a section loader. Element and attribute
 * names all come from SettingsXmlWriter, so this reader and that writer must use the same names.
 * Attribute parsing uses the helpers inherited from XmlAttributeParser.
 */
using System;
using System.IO;
using System.Xml;

using CymeNex.ApplicationSettings;

namespace Support
{
	/// <summary>
	/// Loader for application settings.
	/// </summary>
	internal class ApplicationOptionsReader : XmlAttributeParser
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="textReader">Where to get load from.</param>
		/// <param name="settings">Where to store loaded settings.</param>
		public ApplicationOptionsReader(StreamReader textReader, ApplicationOptions settings)
		{
			this.textReader=textReader;
			this.settings=settings;
		}

		/// <summary>
		/// Loads the configuration information.
		/// </summary>
		public void Read()
		{
			// Created with default reader settings, the XmlReader does not close the StreamReader,
			// which stays with the caller's using block.
			using (XmlReader reader=XmlReader.Create(textReader))
            {
				while(reader.Read())
				{
					// Declarations, whitespace and comments are skipped; any top-level element not
					// named as the root throws.
					if (reader.NodeType==XmlNodeType.Element)
					{
						if (reader.Name==SettingsXmlWriter.RootElementName)
						{
							// Returns once the root end element is consumed; a second root element
							// would be loaded again over the first.
							LoadApplicationSettings(reader);
						}
						else
						{
							throw new ApplicationException(StringTable.GetString(86710)+reader.Name+StringTable.GetString(86689)+SettingsXmlWriter.RootElementName);
						}
					}
				}
            }
		}

		/// <summary>
		/// Load options defined in the config file.
		/// </summary>
		private void LoadApplicationSettings(XmlReader reader)
		{
			if (HasAttribute(reader, SettingsXmlWriter.VersionAttributeName))
			{
				// The version attribute supplies DefaultDatabasePath, and the flag attribute
				// supplies AutoSaveEnabled.
				settings.DefaultDatabasePath=ReadAttribute(reader, SettingsXmlWriter.VersionAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.FlagAttributeName))
			{
				settings.AutoSaveEnabled=ReadBoolAttribute(reader, SettingsXmlWriter.FlagAttributeName);
			}
			// Apart from the colours section, each section is read from its attributes only. A
			// child element nested inside one of them reaches this loop and throws as unknown.
			while(reader.Read())
			{
				if (reader.NodeType==XmlNodeType.EndElement && reader.Name==SettingsXmlWriter.RootElementName)
				{
					break;
				}
				if (reader.NodeType==XmlNodeType.Element)
				{
					if (reader.Name==SettingsXmlWriter.ColoursElementName)
					{
						LoadDataGridSettings(reader);
					}
					else if (reader.Name==SettingsXmlWriter.GeneralElementName)
					{
						LoadSystemSettings(reader);
					}
					else if (reader.Name==SettingsXmlWriter.SynchroniseElementName)
					{
						LoadSynchroniserSettings(reader);
					}
					else if (reader.Name==SettingsXmlWriter.FormsElementName)
					{
						LoadStatusEditorSettings(reader);
					}
					else
					{
						// The message names only the colours element, though four names are
						// accepted.
						throw new ApplicationException(StringTable.GetString(86710)+reader.Name+StringTable.GetString(86205)+SettingsXmlWriter.ColoursElementName);
					}
				}
			}
		}

		/// <summary>
		/// Load a colour defined in the config file.
		/// </summary>
		private void LoadColourOption(XmlReader reader)
		{
			// The name attribute must be present: without it the method throws before id is used,
			// which also lets the compiler accept id without an initial value.
			string id;
			System.Nullable<float> red=null;
			System.Nullable<float> green=null;
			System.Nullable<float> blue=null;
			if (HasAttribute(reader, SettingsXmlWriter.NameAttributeName))
			{
				id=ReadAttribute(reader, SettingsXmlWriter.NameAttributeName);
			}
			else
			{
				throw new ApplicationException(SettingsXmlWriter.NameAttributeName+StringTable.GetString(87001)+SettingsXmlWriter.ColourElementName+StringTable.GetString(86984));
			}
			if (HasAttribute(reader, SettingsXmlWriter.RedAttributeName))
			{
				red=ReadFloatAttribute(reader, SettingsXmlWriter.RedAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.GreenAttributeName))
			{
				green=ReadFloatAttribute(reader, SettingsXmlWriter.GreenAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.BlueAttributeName))
			{
				blue=ReadFloatAttribute(reader, SettingsXmlWriter.BlueAttributeName);
			}
			// All three components must be present. For example, red and green without blue sets
			// the entry to null, so GetColour later returns null for that id instead of the
			// default colour. An id that is not a ColourId name throws in SetColourByName.
			if (red.HasValue && green.HasValue && blue.HasValue)
			{
				settings.SetColourByName(id, new Colour(red.Value, green.Value, blue.Value));
			}
			else
			{
				settings.SetColourByName(id, null);
			}
		}

		/// <summary>
		/// Load data grid settings and colours defined in the config file.
		/// </summary>
		private void LoadDataGridSettings(XmlReader reader)
		{
			// The width, height and scale attributes supply FontSize, CellPadding and BorderWidth,
			// in that order.
			if (HasAttribute(reader, SettingsXmlWriter.WidthAttributeName))
			{
				settings.FontSize=ReadUIntAttribute(reader, SettingsXmlWriter.WidthAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.HeightAttributeName))
			{
				settings.CellPadding=ReadUIntAttribute(reader, SettingsXmlWriter.HeightAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.ScaleAttributeName))
			{
				settings.BorderWidth=ReadUIntAttribute(reader, SettingsXmlWriter.ScaleAttributeName);
			}
			// A self-closing element has no EndElement. Without this return, the loop would read
			// on into the following sibling elements and throw on the first one not named as a
			// colour.
			if (reader.IsEmptyElement)
			{
				return;
			}
			while(reader.Read())
			{
				if (reader.NodeType==XmlNodeType.EndElement && reader.Name==SettingsXmlWriter.ColoursElementName)
				{
					break;
				}
				if (reader.NodeType==XmlNodeType.Element)
				{
					if (reader.Name==SettingsXmlWriter.ColourElementName)
					{
						LoadColourOption(reader);
					}
					else
					{
						throw new ApplicationException(StringTable.GetString(86710)+reader.Name+StringTable.GetString(86689)+SettingsXmlWriter.ColourElementName);
					}
				}
			}
		}

		/// <summary>
		/// Load system settings defined in the config file.
		/// </summary>
		private void LoadSystemSettings(XmlReader reader)
		{
			// The path and folder attributes supply ListenPort and SecondaryPort, and the enabled
			// attribute supplies ShowHiddenTables.
			if (HasAttribute(reader, SettingsXmlWriter.PathAttributeName))
			{
				settings.ListenPort=ReadIntAttribute(reader, SettingsXmlWriter.PathAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.FolderAttributeName))
			{
				settings.SecondaryPort=ReadIntAttribute(reader, SettingsXmlWriter.FolderAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.EnabledAttributeName))
			{
				settings.ShowHiddenTables=ReadBoolAttribute(reader, SettingsXmlWriter.EnabledAttributeName);
			}
		}

		/// <summary>
		/// Load synchroniser settings defined in the config file.
		/// </summary>
		private void LoadSynchroniserSettings(XmlReader reader)
		{
			// RetryCount is read from the synchronise-mode attribute; the four booleans follow.
			if (HasAttribute(reader, SettingsXmlWriter.SynchroniseModeAttributeName))
			{
				settings.RetryCount=ReadIntAttribute(reader, SettingsXmlWriter.SynchroniseModeAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.SynchroniseDatabaseSettingsAttributeName))
			{
				settings.SynchroniseDatabaseSettings=ReadBoolAttribute(reader, SettingsXmlWriter.SynchroniseDatabaseSettingsAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.SynchroniseTableSettingsAttributeName))
			{
				settings.SynchroniseTableSettings=ReadBoolAttribute(reader, SettingsXmlWriter.SynchroniseTableSettingsAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.SynchroniseFormsAttributeName))
			{
				settings.SynchroniseForms=ReadBoolAttribute(reader, SettingsXmlWriter.SynchroniseFormsAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.SynchroniseViewsAttributeName))
			{
				settings.SynchroniseViews=ReadBoolAttribute(reader, SettingsXmlWriter.SynchroniseViewsAttributeName);
			}
		}

		/// <summary>
		/// Load form settings defined in the config file.
		/// </summary>
		private void LoadStatusEditorSettings(XmlReader reader)
		{
			// ShowTips and Language are the values that ApplicationOptions exposes as
			// IActivatableItem.IsActive and DisplayName.
			if (HasAttribute(reader, SettingsXmlWriter.ShowHiddenAttributeName))
			{
				settings.ShowTips=ReadBoolAttribute(reader, SettingsXmlWriter.ShowHiddenAttributeName);
			}
			if (HasAttribute(reader, SettingsXmlWriter.LabelAttributeName))
			{
				settings.Language=ReadAttribute(reader, SettingsXmlWriter.LabelAttributeName);
			}
		}

		/// <summary>
		/// Where to get load settings from.
		/// </summary>
		private StreamReader textReader;

		/// <summary>
		/// Settings to load into.
		/// </summary>
		private ApplicationOptions settings;
	}
}
