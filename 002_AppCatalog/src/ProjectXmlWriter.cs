/*
 * Writes a FormRoot as one indented XML document. The root element carries the timestamp and
 * source id. Four sections follow in fixed order: field entries from Entries, named lists from
 * Items, unavailable rules from Triggers.due and default-value rules from Callbacks.due. Field
 * entries share one element shape through WriteFieldEntry, both at top level and inside each named
 * list. Rules are written with their dictionary key as their own id. Values pass through rs, rm,
 * ro, rq and rr, while names and texts are written raw.
 */
using System;
using System.IO;
using System.Xml;

namespace App.Catalog
{
    /**
     * <summary>
     * 存储文件
     * </summary>
     */
    class ProjectXmlWriter : XmlSerializerBase
    {
        private FormRoot root = null;

        /// <summary>
        /// Element and attribute names of this document format; changing a value changes every
        /// document written afterwards.
        /// </summary>
        public static string RootElement = "NordaTraGeneralBook";
        public static string ItemsElement = "Creaters";
        public static string ItemElement = "Creater";
        public static string GroupsElement = "PublishedEditions";
        public static string GroupElement = "PublishedEdition";
        public static string VariablesElement = "EditionRecords";
        public static string VariableElement = "EditionRecord";
        public static string ReferencesElement = "EditionBlockLeaves";
        public static string ReferenceElement = "EditionBlockLeaf";
        public static string ProjectIdAttribute = "Delta";
        public static string ProjectNameAttribute = "LastModifyTime";
        public static string ItemIdAttribute = "CreaterUuid";
        public static string ItemNameAttribute = "PublishTime";
        public static string ItemStartAttribute = "CreateTime";
        public static string ItemEndAttribute = "BeginTime";
        public static string ItemLimitAttribute = "EndTime";
        public static string GroupNameAttribute = "Name";
        public static string VariableIdAttribute = "Uuid";
        public static string VariableTypeIdAttribute = "LastEditionUuid";
        public static string VariableNameAttribute = "DeprecatedTime";
        public static string VariableKindAttribute = "RecordStatus";
        public static string VariableValueAttribute = "FirstRecordedTime";
        public static string ReferenceIdAttribute = "OwnerUuid";
        public static string ReferenceTargetAttribute = "BelongUuid";
        public static string ReferenceNameAttribute = "Content";


        /**
         * <summary>
         * 构造函数
         * </summary>
         * <param name="pv_general_book">要存储的数据</param>
         */
        public ProjectXmlWriter(FormRoot pv_general_book)
        {
            this.root = pv_general_book;
        }

        /**
         * <summary>
         * 存储文件的方法
         * </summary>
         * <param name="pv_output">输出流 </param>
         */
        public void WriteProject(TextWriter pv_output)
        {
            XmlWriterSettings lv_settings = new XmlWriterSettings();
            lv_settings.Indent = true;

            // CloseOutput stays at its default of false, so pv_output remains open after the
            // writer is closed.
            using (XmlWriter lv_writer = XmlWriter.Create(pv_output, lv_settings))
            {
                lv_writer.WriteStartDocument();

                lv_writer.WriteStartElement(RootElement);
                // The root's attributes are written ahead of any child element, since XmlWriter
                // accepts attributes only before an element's content.
                lv_writer.WriteAttributeString(ProjectNameAttribute, rs(this.root.Timestamp));
                lv_writer.WriteAttributeString(ProjectIdAttribute, rm(this.root.Source.Id));

                // The same items element name is used here and inside each group element, with
                // identical item children.
                lv_writer.WriteStartElement(ItemsElement);
                foreach (FieldEntry lv_creater in this.root.Entries)
                {
                    this.WriteFieldEntry(lv_writer, lv_creater);
                }
                lv_writer.WriteEndElement();

                lv_writer.WriteStartElement(GroupsElement);
                foreach (EntryListBase lv_edition in this.root.Items)
                {
                    // Items that are not NamedEntryList are skipped and leave nothing in the
                    // groups section.
                    NamedEntryList lv_published_edition = lv_edition as NamedEntryList;
                    if (lv_published_edition != null)
                        this.WriteNamedList(lv_writer, lv_published_edition);
                }
                lv_writer.WriteEndElement();

                lv_writer.WriteStartElement(VariablesElement);
                // Keys are enumerated and each rule is fetched by its key. The key, not the rule's
                // Target id, becomes the element's id.
                foreach (System.Guid lv_record_uuid in this.root.Triggers.due.Keys)
                {
                    UnavailableRule lv_edition_record = this.root.Triggers.due[lv_record_uuid];
                    this.WriteUnavailableRule(lv_writer, lv_record_uuid, lv_edition_record);
                }
                lv_writer.WriteEndElement();

                lv_writer.WriteStartElement(ReferencesElement);
                // Same pattern for default-value rules, keyed by the leaf id that is written as
                // ReferenceIdAttribute.
                foreach (System.Guid lv_leaf_uuid in this.root.Callbacks.due.Keys)
                {
                    DefaultValueRule lv_edition_leaf = this.root.Callbacks.due[lv_leaf_uuid];
                    this.WriteDefaultRule(lv_writer, lv_leaf_uuid, lv_edition_leaf);
                }
                lv_writer.WriteEndElement();

                lv_writer.WriteEndElement();

                lv_writer.WriteEndDocument();
                lv_writer.Flush();
                lv_writer.Close();
            }
        }

        private void WriteFieldEntry(XmlWriter pv_output, FieldEntry pv_creater)
        {
            pv_output.WriteStartElement(ItemElement);
            pv_output.WriteAttributeString(ItemIdAttribute, rm(pv_creater.FieldId));
            // Month goes through ro, and the three flags go through rq.
            pv_output.WriteAttributeString(ItemNameAttribute, ro(pv_creater.Month));
            pv_output.WriteAttributeString(ItemStartAttribute, rq(pv_creater.AllowAll));
            pv_output.WriteAttributeString(ItemEndAttribute, rq(pv_creater.IsHidden));
            pv_output.WriteAttributeString(ItemLimitAttribute, rq(pv_creater.IsLocked));
            pv_output.WriteEndElement();
        }

        /// <summary>
        /// Writes one named list: its name as a raw attribute, then its Entries in order, nested in
        /// an items element.
        /// </summary>
        private void WriteNamedList(XmlWriter pv_output, NamedEntryList pv_published_edition)
        {
            pv_output.WriteStartElement(GroupElement);
            pv_output.WriteAttributeString(GroupNameAttribute, pv_published_edition.Name);

            pv_output.WriteStartElement(ItemsElement);
            foreach (FieldEntry lv_creater in pv_published_edition.Entries)
            {
                this.WriteFieldEntry(pv_output, lv_creater);
            }
            pv_output.WriteEndElement();

            pv_output.WriteEndElement();
        }

        private void WriteUnavailableRule(XmlWriter pv_output, System.Guid pv_record_uuid, UnavailableRule pv_record)
        {
            pv_output.WriteStartElement(VariableElement);
            pv_output.WriteAttributeString(VariableIdAttribute, rm(pv_record_uuid));
            // Each rule here needs a Target, whose ItemId is written alongside the key.
            pv_output.WriteAttributeString(VariableTypeIdAttribute, rm(pv_record.Target.ItemId));
            pv_output.WriteAttributeString(VariableNameAttribute, rq(pv_record.WhenTrue));
            // Style is the only value in this document converted through rr.
            pv_output.WriteAttributeString(VariableKindAttribute, rr(pv_record.Style));
            pv_output.WriteAttributeString(VariableValueAttribute, rq(pv_record.IsActive));
            pv_output.WriteEndElement();
        }

        private void WriteDefaultRule(XmlWriter pv_output, System.Guid pv_leaf_uuid, DefaultValueRule pv_leaf)
        {
            pv_output.WriteStartElement(ReferenceElement);
            pv_output.WriteAttributeString(ReferenceIdAttribute, rm(pv_leaf_uuid));

            // Both optional parts are left out when null, so an element may carry the owner id
            // alone. Only the ItemId of DefaultSource is written, not the object itself.
            if (pv_leaf.DefaultSource != null)
                pv_output.WriteAttributeString(ReferenceTargetAttribute, rm(pv_leaf.DefaultSource.ItemId));

            if (pv_leaf.DefaultText != null)
                pv_output.WriteAttributeString(ReferenceNameAttribute, pv_leaf.DefaultText);

            pv_output.WriteEndElement();
        }
    }
}
