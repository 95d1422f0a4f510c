/*
 * Saves a ViewStore as indented XML. One root element's attributes hold the store's own properties
 * and those of the ViewSettings from GetSyncContext, followed by three child sections for the name
 * mappings, the id mappings and the field-name list. Save writes all of it in one pass, using
 * WriteNameEntry and WriteGuidEntry for map entries and inline elements for the list. Many names
 * come from StringTable when the type is initialised, and SyncSettingsReader matches against these
 * same static fields, so both sides use identical names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml; // For XmlReader / XmlWriter.

namespace Support
{
    internal class SyncSettingsWriter : XmlAttributeParser
    {
        private ViewStore viewStore;

        public SyncSettingsWriter(ViewStore tableView) 
        {
            viewStore = tableView;
        }

        /// <summary>
        /// Attribute order has no effect on reading, because the reader looks each attribute up by
        /// name. The path attribute is the only one skipped when its value is null, and the reader
        /// then leaves the store's Group as it was.
        /// </summary>
        public void Save(System.IO.TextWriter writer)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter xw = XmlWriter.Create(writer, settings))
            {
                xw.WriteStartDocument();

                xw.WriteStartElement(SettingsRootElement);
                xw.WriteAttributeString(SettingsLastSavedAttribute, FormatUtcDate(viewStore.LastDateTimeSaved));
                xw.WriteAttributeString(SettingsTableIdAttribute, FormatGuid(viewStore.Id));
                xw.WriteAttributeString(SettingsEnabledAttribute, FormatBool(viewStore.IsEnabled));
                xw.WriteAttributeString(SettingsPrimaryIdAttribute, FormatGuid(viewStore.DefaultViewId));
                xw.WriteAttributeString(SettingsSecondaryIdAttribute, FormatGuid(viewStore.DefaultFormId));
                xw.WriteAttributeString(SettingsTertiaryIdAttribute, FormatGuid(viewStore.DefaultTabId));
                // The same ViewSettings supplies the option attributes here and the FieldNames
                // list further down.
                ViewSettings tvf = viewStore.GetSyncContext();
                xw.WriteAttributeString(OptionFlagAttribute, FormatBool(tvf.IsEnabled));
                xw.WriteAttributeString(OptionIdAttribute, FormatGuid(tvf.Id));
                xw.WriteAttributeString(OptionLabelAttribute, tvf.Name);
                xw.WriteAttributeString(OptionDescriptionAttribute, tvf.Caption);
                xw.WriteAttributeString(OptionVisibleAttribute, FormatBool(tvf.ShowChoicesAsRadioButtons));
                if (viewStore.Group != null)
                {
                    xw.WriteAttributeString(SettingsPathAttribute, viewStore.Group);
                }
                xw.WriteAttributeString(OptionEnabledAttribute, FormatBool(tvf.ShowGallery));
                xw.WriteAttributeString(OptionActiveAttribute, FormatBool(tvf.ShowAllAttachmentsGroup));
                xw.WriteAttributeString(OptionGuidAttribute, FormatGuid(tvf.ParentId));
                xw.WriteAttributeString(OptionModeAttribute, FormatInt(tvf.ColumnCount));
                xw.WriteAttributeString(OptionExtraTextAttribute, tvf.Layout);

                // All three sections are written even when empty, producing self-closed tags that
                // the reader's child methods return from at once.
                xw.WriteStartElement(NameMapElement);
                foreach (KeyValuePair<string, Guid> item in viewStore.NameMappings)
                {
                    WriteNameEntry(xw, item);
                }
                xw.WriteEndElement();

                xw.WriteStartElement(GuidMapElement);
                // Each pair's key is written as FieldId and its value as ColumnId. SetMappedId
                // receives them in that order on load.
                foreach (KeyValuePair<Guid, Guid> item in viewStore.IdMappings)
                {
                    WriteGuidEntry(xw, item);
                }
                xw.WriteEndElement();

                xw.WriteStartElement(ExtraItemsElement);
                // Each field name becomes its own element with the name in an Id attribute, and
                // the reader rebuilds the array in the same order.
                foreach (string item in tvf.FieldNames)
                {
                    xw.WriteStartElement(ItemElement);
                    xw.WriteAttributeString(ItemValueAttribute, item);
                    xw.WriteEndElement();
                }
                xw.WriteEndElement();

                xw.WriteEndElement(); // End of root element.

                xw.WriteEndDocument();
                xw.Flush();
                xw.Close();
            }
        }

        /// <summary>
        /// The key becomes ColumnName and the Guid becomes ColumnId; the reader passes them back to
        /// SetIdByName.
        /// </summary>
        private void WriteNameEntry(XmlWriter xw, KeyValuePair<string, Guid> columnNameAndIdPair)
        {
            xw.WriteStartElement(NameEntryElement);
            xw.WriteAttributeString(NameAttribute, columnNameAndIdPair.Key);
            xw.WriteAttributeString(ValueIdAttribute, FormatGuid(columnNameAndIdPair.Value));
            xw.WriteEndElement();
        }

        private void WriteGuidEntry(XmlWriter xw, KeyValuePair<Guid, Guid> tableIdAndColumnIdPair)
        {
            xw.WriteStartElement(GuidEntryElement);
            xw.WriteAttributeString(KeyIdAttribute, FormatGuid(tableIdAndColumnIdPair.Key));
            xw.WriteAttributeString(MappedIdAttribute, FormatGuid(tableIdAndColumnIdPair.Value));
            xw.WriteEndElement();
        }

        /// <summary>
        /// Attribute names only need to be unique within one element. ValueIdAttribute and
        /// MappedIdAttribute both hold "ColumnId" but sit on different entry elements.
        /// </summary>
        public static string SettingsRootElement = "ViewData";
        public static string NameMapElement = "AlternateDisplayColumns";
        public static string NameEntryElement = StringTable.GetString(86502);
        public static string GuidMapElement = "AlternateViewTables";
        public static string GuidEntryElement = StringTable.GetString(86415);
        public static string ExtraItemsElement = "CombinedColumnsListIds";
        public static string ItemElement = "AlternateColumnId";
        public static string SettingsLastSavedAttribute = "LastSaved";
        public static string SettingsTableIdAttribute = StringTable.GetString(85594);
        public static string SettingsEnabledAttribute = StringTable.GetString(85570);
        public static string SettingsPathAttribute = StringTable.GetString(85622);
        public static string SettingsPrimaryIdAttribute = StringTable.GetString(85605);
        public static string SettingsSecondaryIdAttribute = StringTable.GetString(85528);
        public static string SettingsTertiaryIdAttribute = StringTable.GetString(85565);
        public static string NameAttribute = "ColumnName";
        public static string ValueIdAttribute = "ColumnId";
        public static string KeyIdAttribute = "FieldId";
        public static string MappedIdAttribute = "ColumnId";
        public static string OptionFlagAttribute = StringTable.GetString(85750);
        public static string OptionIdAttribute = StringTable.GetString(85656);
        public static string OptionLabelAttribute = StringTable.GetString(85692);
        public static string OptionDescriptionAttribute = StringTable.GetString(85846);
        public static string OptionVisibleAttribute = StringTable.GetString(85835);
        public static string OptionEnabledAttribute = StringTable.GetString(85870);
        public static string OptionActiveAttribute = StringTable.GetString(85791);
        public static string OptionGuidAttribute = StringTable.GetString(85813);
        public static string OptionModeAttribute = StringTable.GetString(85795);
        public static string ItemValueAttribute = "Id";
        public static string OptionExtraTextAttribute = StringTable.GetString(85959);
    }
}
