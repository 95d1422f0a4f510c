/*
 * Reads the settings XML produced by ProfileSettingsWriter into a ProfileSettings object. It
 * matches element and attribute names against the writer's static name fields.
 */
using System.Xml;

namespace App.Catalog
{
	class ProfileSettingsReader : XmlSerializerBase
	{
		private System.IO.TextReader reader;

		private ProfileSettings settings;

		public ProfileSettingsReader(System.IO.TextReader reader, ProfileSettings settings)
		{
			this.reader = reader;
            this.settings = settings;
		}

		public void ReadDocument()
		{
			using (XmlReader xr = XmlReader.Create(reader))
			{
				while (xr.Read())
				{
					if (xr.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					// Only the root element is accepted; any other element throws with the found
					// and expected names.
					if (xr.Name == ProfileSettingsWriter.RootElementName)
					{
						this.ReadRoot(xr);
					}
					else
					{
						throw new System.ApplicationException(ResourceStrings.dgw(117612) + xr.Name + ResourceStrings.dgw(117383) + ProfileSettingsWriter.RootElementName);
					}
				}
			}
		}

		private void ReadRoot(XmlReader xr)
		{
			// Each attribute is optional, and a missing one leaves the current value. Title, Note,
			// SelectedId and IsEnabled go through public setters that save once the settings have
			// a repository. LastSaved uses the internal setter, which never saves.
			if (XmlSerializerBase.rt(xr, ProfileSettingsWriter.LastSavedAttributeName))
			{
				settings.LastSaved = XmlSerializerBase.sb(xr, ProfileSettingsWriter.LastSavedAttributeName);
			}
			if (XmlSerializerBase.rt(xr, ProfileSettingsWriter.TitleAttributeName))
			{
				settings.Title = XmlSerializerBase.ru(xr, ProfileSettingsWriter.TitleAttributeName);
			}
			if (XmlSerializerBase.rt(xr, ProfileSettingsWriter.NoteAttributeName))
			{
				settings.Note = XmlSerializerBase.ru(xr, ProfileSettingsWriter.NoteAttributeName);
			}
			if (XmlSerializerBase.rt(xr, ProfileSettingsWriter.SelectedIdAttributeName))
			{
				settings.SelectedId = XmlSerializerBase.rv(xr, ProfileSettingsWriter.SelectedIdAttributeName);
			}
			if (XmlSerializerBase.rt(xr, ProfileSettingsWriter.IsEnabledAttributeName))
			{
				settings.IsEnabled = XmlSerializerBase.rz(xr, ProfileSettingsWriter.IsEnabledAttributeName);
			}
		}
	}
}
