/*
 * Restores a ViewStore's settings from the XML that SyncSettingsWriter saves. The root element's
 * attributes fill both the store's own properties and a ViewSettings object obtained from
 * GetSyncContext. Child elements then add name-to-id mappings, id-to-id mappings and a list of
 * field names. ReadRoot passes that same ViewSettings to ReadExtraItems and calls ReplaceSettings
 * only after all children are read, so the list is included in what is handed back. Root
 * attributes are optional, while entries inside the maps throw if either of their attributes is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.IO; // For TextReader.
using System.Xml; // For XmlReader / XmlWriter.
using CymeNex;

namespace Support
{
    /// <summary>
    /// Gets its attribute helpers from XmlAttributeParser. One instance is bound to one text source
    /// and one ViewStore.
    /// </summary>
    internal class SyncSettingsReader : XmlAttributeParser
    {
        private TextReader textReader;
        private ViewStore viewStore;

        public SyncSettingsReader(TextReader reader, ViewStore tableView)
        {
            textReader = reader;
            viewStore = tableView;
        }

        /// <summary>
        /// Acts only on element nodes. A root with any other name throws before the store is
        /// touched.
        /// </summary>
        public void ReadSyncSettings()
        {
            using (XmlReader xr = XmlReader.Create(textReader))
            {
                while (xr.Read())
                {
                    if (xr.NodeType == XmlNodeType.Element)
                    {
                        if (xr.Name == SyncSettingsWriter.SettingsRootElement)
                        {
                            ReadRoot(xr);
                        }
                        else
                        {
                            throw new ApplicationException("Unrecognised tag name '" + xr.Name + "'. Expected '" + SyncSettingsWriter.SettingsRootElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the form layout reader, this accepts a missing table id; only a present but
        /// different id throws. All root attributes are read here, before the reader moves into the
        /// children and loses access to them.
        /// </summary>
        private void ReadRoot(XmlReader reader)
        {
            if (HasAttribute(reader, SyncSettingsWriter.SettingsTableIdAttribute))
            {
                if (ReadGuidAttribute(reader, SyncSettingsWriter.SettingsTableIdAttribute) != viewStore.Id)
                {
                    throw new ApplicationException(SyncSettingsWriter.SettingsTableIdAttribute + " in the file does not match the one for these settings. Can't read XML.");
                }
            }
            if (HasAttribute(reader, SyncSettingsWriter.SettingsEnabledAttribute))
            {
                viewStore.IsEnabled = ReadBoolAttribute(reader, SyncSettingsWriter.SettingsEnabledAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.SettingsPathAttribute))
            {
                viewStore.Group = ReadAttribute(reader, SyncSettingsWriter.SettingsPathAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.SettingsLastSavedAttribute))
            {
                viewStore.LastDateTimeSaved = ReadUtcDateAttribute(reader, SyncSettingsWriter.SettingsLastSavedAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.SettingsPrimaryIdAttribute))
            {
                viewStore.DefaultViewId = ReadGuidAttribute(reader, SyncSettingsWriter.SettingsPrimaryIdAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.SettingsSecondaryIdAttribute))
            {
                viewStore.DefaultFormId = ReadGuidAttribute(reader, SyncSettingsWriter.SettingsSecondaryIdAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.SettingsTertiaryIdAttribute))
            {
                viewStore.DefaultTabId = ReadGuidAttribute(reader, SyncSettingsWriter.SettingsTertiaryIdAttribute);
            }
            // From here on, values go into the settings object instead of the store. The object is
            // passed back through ReplaceSettings at the end of this method.
            var formatting = viewStore.GetSyncContext();
            if (HasAttribute(reader, SyncSettingsWriter.OptionFlagAttribute))
            {
                formatting.IsEnabled = ReadBoolAttribute(reader, SyncSettingsWriter.OptionFlagAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionIdAttribute))
            {
                formatting.Id = ReadGuidAttribute(reader, SyncSettingsWriter.OptionIdAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionLabelAttribute))
            {
                formatting.Name = ReadAttribute(reader, SyncSettingsWriter.OptionLabelAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionDescriptionAttribute))
            {
                formatting.Caption = ReadAttribute(reader, SyncSettingsWriter.OptionDescriptionAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionVisibleAttribute))
            {
                // The names do not line up: the reader and writer pair OptionVisible with
                // ShowChoicesAsRadioButtons, OptionEnabled with ShowGallery and OptionActive with
                // ShowAllAttachmentsGroup, so both sides must keep the same pairing.
                formatting.ShowChoicesAsRadioButtons = ReadBoolAttribute(reader, SyncSettingsWriter.OptionVisibleAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionEnabledAttribute))
            {
                formatting.ShowGallery = ReadBoolAttribute(reader, SyncSettingsWriter.OptionEnabledAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionActiveAttribute))
            {
                formatting.ShowAllAttachmentsGroup = ReadBoolAttribute(reader, SyncSettingsWriter.OptionActiveAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionGuidAttribute))
            {
                formatting.ParentId = ReadGuidAttribute(reader, SyncSettingsWriter.OptionGuidAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionModeAttribute))
            {
                // ColumnCount is the only integer here; it is read with ReadIntAttribute to match
                // the FormatInt the writer uses.
                formatting.ColumnCount = ReadIntAttribute(reader, SyncSettingsWriter.OptionModeAttribute);
            }
            if (HasAttribute(reader, SyncSettingsWriter.OptionExtraTextAttribute))
            {
                formatting.Layout = ReadAttribute(reader, SyncSettingsWriter.OptionExtraTextAttribute);
            }

            // A self-closed root has no end tag, so the loop below is skipped for it.
            bool isEmptyRoot = reader.IsEmptyElement;
            // Each child reader returns on its own end tag, so this loop moves on to the next
            // section. Sections may come in any order.
            while (!isEmptyRoot && (reader.NodeType != XmlNodeType.EndElement || reader.Name != SyncSettingsWriter.SettingsRootElement))
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == SyncSettingsWriter.NameMapElement)
                    {
                        ReadNameMap(reader);
                    }
                    else if (reader.Name == SyncSettingsWriter.GuidMapElement)
                    {
                        ReadGuidMap(reader);
                    }
                    else if (reader.Name == SyncSettingsWriter.ExtraItemsElement)
                    {
                        ReadExtraItems(reader, formatting);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "' expected '" + SyncSettingsWriter.NameMapElement + "'.");
                    }
                }
            }
            // This also runs for a self-closed root, so a file with only attributes still applies
            // its settings.
            viewStore.ReplaceSettings(formatting);
        }

        /// <summary>
        /// Each entry needs both a ColumnName and a ColumnId, and the pair goes to SetIdByName as
        /// soon as it is read. The entry element's name comes from StringTable, so the match
        /// depends on that runtime string.
        /// </summary>
        private void ReadNameMap(XmlReader reader)
        {
            if (reader.IsEmptyElement) return;
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != SyncSettingsWriter.NameMapElement)
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == SyncSettingsWriter.NameEntryElement)
                    {
                        string columnName;
                        if (HasAttribute(reader, SyncSettingsWriter.NameAttribute))
                        {
                            columnName = ReadAttribute(reader, SyncSettingsWriter.NameAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(SyncSettingsWriter.NameAttribute + " is missing for XML element " + SyncSettingsWriter.NameEntryElement + ". Can't read XML.");
                        }
                        Guid columnId;
                        if (HasAttribute(reader, SyncSettingsWriter.ValueIdAttribute))
                        {
                            columnId = ReadGuidAttribute(reader, SyncSettingsWriter.ValueIdAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(SyncSettingsWriter.ValueIdAttribute + " is missing for XML element " + SyncSettingsWriter.NameEntryElement + ". Can't read XML.");
                        }
                        viewStore.SetIdByName(columnName, columnId);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + SyncSettingsWriter.NameEntryElement);
                    }
                }
            }
        }

        /// <summary>
        /// Each entry needs both FieldId and ColumnId, which are passed to SetMappedId as key and
        /// mapped id in that order.
        /// </summary>
        private void ReadGuidMap(XmlReader reader)
        {
            if (reader.IsEmptyElement) return;
            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != SyncSettingsWriter.GuidMapElement)
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == SyncSettingsWriter.GuidEntryElement)
                    {
                        Guid tableId;
                        if (HasAttribute(reader, SyncSettingsWriter.KeyIdAttribute))
                        {
                            tableId = ReadGuidAttribute(reader, SyncSettingsWriter.KeyIdAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(SyncSettingsWriter.KeyIdAttribute + " is missing for XML element " + SyncSettingsWriter.GuidEntryElement + ". Can't read XML.");
                        }

                        Guid columnId;
                        if (HasAttribute(reader, SyncSettingsWriter.MappedIdAttribute))
                        {
                            columnId = ReadGuidAttribute(reader, SyncSettingsWriter.MappedIdAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(SyncSettingsWriter.MappedIdAttribute + " is missing for XML element " + SyncSettingsWriter.GuidEntryElement + ". Can't read XML.");
                        }
                        viewStore.SetMappedId(tableId, columnId);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + SyncSettingsWriter.GuidEntryElement);
                    }
                }
            }
        }

        /// <summary>
        /// Collects each item's Id attribute in document order, then replaces the settings'
        /// FieldNames in one step. A self-closed section returns first and leaves FieldNames as it
        /// was. An open section with no items, such as an opening and closing
        /// CombinedColumnsListIds pair, sets FieldNames to an empty array.
        /// </summary>
        private void ReadExtraItems(XmlReader reader, ViewSettings settings)
        {
            if (reader.IsEmptyElement) return;

            List<string> alternateColumnIds = new List<string>();

            while (reader.NodeType != XmlNodeType.EndElement || reader.Name != SyncSettingsWriter.ExtraItemsElement)
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == SyncSettingsWriter.ItemElement)
                    {
                        string columnId = ReadAttribute(reader, SyncSettingsWriter.ItemValueAttribute);
                        alternateColumnIds.Add(columnId);
                    }
                    else
                    {
                        throw new ApplicationException("Unrecognised tag name '" + reader.Name + "'. Expected '" + SyncSettingsWriter.ItemElement);
                    }
                }
            }
            // Assigned only after the end tag is reached, so an exception on an unexpected child
            // leaves FieldNames unchanged.
            settings.FieldNames = alternateColumnIds.ToArray();
        }
    }
}
