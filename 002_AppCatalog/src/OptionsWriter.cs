/*
 * Writes an OptionsStore as one indented options element, in the format OptionsReader reads. Its
 * attributes mix store-level values with values of the OptionSet returned by GetCursor. Three
 * child groups follow: the IdsByName name-to-id mappings, the MappedIds id pairs, and the set's
 * Tags as extra items. Ids, flags, times and counts pass through rm, rq, rs and rn, while names
 * and paths are written as raw strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace App.Catalog
{
    /**
     * <summary>
     * 存储文件
     * </summary>
     */
    class OptionsWriter : XmlSerializerBase
    {
        /// <summary>
        /// Names shared with OptionsReader; changing a value changes the format both classes
        /// expect.
        /// </summary>
        public static string OptionsElement = "Remark";

        public static string NameMappingsElement = "DevicesForRemark";
        public static string NameMappingElement = "DeviceForRemark";
        public static string GuidPairsElement = "RelatedRemarks";
        public static string GuidPairElement = "RelatedRemark";
        public static string ExtraItemsElement = "DanceRemark";
        public static string ExtraItemElement = "DeviceRemark";

        public static string CreatedAtAttribute = "LastModifyTime";
        public static string ProjectIdAttribute = "Owner";
        public static string ReadOnlyAttribute = "ModifyFlag";
        public static string OutputPathAttribute = "Note";
        public static string TypeIdAttribute = "ColorScheme";
        public static string SourceIdAttribute = "TextColor";
        public static string ParentIdAttribute = "ListFromObjectTime";


        public static string NameAttribute = "ToBeForwardDevice";
        public static string ValueIdAttribute = "OrigionRemarkUuid";
        public static string FirstIdAttribute = "Device";
        public static string SecondIdAttribute = "ToBeForwardRemark";

        public static string IsDefaultAttribute = "ViewScale";
        public static string DefaultIdAttribute = "ObjectUuid";
        public static string DefaultNameAttribute = "ObjectPath";
        public static string DefaultValueAttribute = "HtmlPath";
        public static string IsRequiredAttribute = "HeadPosition";
        public static string IsOptionalAttribute = "TailPosition";
        public static string IsHiddenAttribute = "LastTimeZero";
        public static string OwnerIdAttribute = "PreviousRemark";
        public static string KindAttribute = "RelatedPoints";
        public static string ExtraItemValueAttribute = "RelatedPoint";
        public static string LabelAttribute = "DisplayType";

        /// <summary>
        /// Store being written, set once by the constructor.
        /// </summary>
        private OptionsStore store;


        /**
         * <summary>
         * 构造函数
         * </summary>
         * <param name="pv_remark">要存储的数据</param>
         */
        public OptionsWriter(OptionsStore pv_remark)
        {
            this.store = pv_remark;
        }

        /**
         * <summary>
         * 存储文件的方法
         * </summary>
         * <param name="pv_output">输出流</param>
         */
        public void WriteDocument(TextWriter pv_output)
        {
            XmlWriterSettings lv_settings = new XmlWriterSettings();
            lv_settings.Indent = true;

            // CloseOutput stays at its default of false, so pv_output remains open after the
            // writer is closed.
            using (XmlWriter lv_writer = XmlWriter.Create(pv_output, lv_settings))
            {
                lv_writer.WriteStartDocument();
                lv_writer.WriteStartElement(OptionsElement);
                // Store-level attributes come first. OptionsReader checks ProjectIdAttribute
                // against the store's ProfileId before it reads anything else.
                lv_writer.WriteAttributeString(CreatedAtAttribute, this.rs(this.store.LastSaved));
                lv_writer.WriteAttributeString(ProjectIdAttribute, this.rm(this.store.ProfileId));
                lv_writer.WriteAttributeString(ReadOnlyAttribute, this.rq(this.store.IsVisible));
                lv_writer.WriteAttributeString(TypeIdAttribute, this.rm(this.store.RootId));
                lv_writer.WriteAttributeString(SourceIdAttribute, this.rm(this.store.ParentId));
                lv_writer.WriteAttributeString(ParentIdAttribute, this.rm(this.store.OwnerId));

                // GetCursor is called once, and the same set supplies its attributes here and its
                // Tags further down.
                OptionSet lv_dance_remark = this.store.GetCursor();
                lv_writer.WriteAttributeString(IsDefaultAttribute, this.rq(lv_dance_remark.UseCustomValues));
                lv_writer.WriteAttributeString(DefaultIdAttribute, this.rm(lv_dance_remark.ProfileId));
                lv_writer.WriteAttributeString(DefaultNameAttribute, lv_dance_remark.Caption);
                lv_writer.WriteAttributeString(DefaultValueAttribute, lv_dance_remark.Name);
                // IsRequiredAttribute carries IsHidden, IsOptionalAttribute IsReadOnly and
                // IsHiddenAttribute IsLocked; OptionsReader assigns them back to the same
                // properties.
                lv_writer.WriteAttributeString(IsRequiredAttribute, this.rq(lv_dance_remark.IsHidden));

                // This is the only attribute that may be left out. A null DisplayName writes
                // nothing, and OptionsReader then keeps the DisplayName the target store already
                // has.
                if (this.store.DisplayName != null)
                    lv_writer.WriteAttributeString(OutputPathAttribute, this.store.DisplayName);

                lv_writer.WriteAttributeString(IsOptionalAttribute, this.rq(lv_dance_remark.IsReadOnly));
                lv_writer.WriteAttributeString(IsHiddenAttribute, this.rq(lv_dance_remark.IsLocked));
                lv_writer.WriteAttributeString(OwnerIdAttribute, this.rm(lv_dance_remark.DefaultTargetId));
                // RetentionCount is written through rn and read back by OptionsReader through rw.
                lv_writer.WriteAttributeString(KindAttribute, this.rn(lv_dance_remark.RetentionCount));
                lv_writer.WriteAttributeString(LabelAttribute, lv_dance_remark.Notes);

                // Each group is written even when empty. An empty group comes out self-closing,
                // and OptionsReader skips it.
                lv_writer.WriteStartElement(NameMappingsElement);
                foreach (KeyValuePair<String, Guid> lv_device_from in this.store.IdsByName)
                {
                    this.WriteNameMapping(lv_writer, lv_device_from);
                }
                lv_writer.WriteEndElement();


                lv_writer.WriteStartElement(GuidPairsElement);
                foreach (KeyValuePair<Guid, Guid> lv_device_to in this.store.MappedIds)
                {
                    this.WriteGuidPair(lv_writer, lv_device_to);
                }
                lv_writer.WriteEndElement();

                // When Tags is empty, the reader keeps the existing Tags of its option set instead
                // of clearing them.
                lv_writer.WriteStartElement(ExtraItemsElement);
                foreach (String lv_device_remark in lv_dance_remark.Tags)
                {
                    lv_writer.WriteStartElement(ExtraItemElement);
                    lv_writer.WriteAttributeString(ExtraItemValueAttribute, lv_device_remark);
                    lv_writer.WriteEndElement();
                }
                lv_writer.WriteEndElement();


                // Closes the options element; the child groups must be written before this call
                // because they are its content.
                lv_writer.WriteEndElement();

                lv_writer.WriteEndDocument();
                lv_writer.Flush();
                lv_writer.Close();
            }
        }

        /// <summary>
        /// Writes one mapping element per IdsByName entry: the key as a raw name and the id through
        /// rm.
        /// </summary>
        private void WriteNameMapping(XmlWriter pv_output, KeyValuePair<String, Guid> pv_device_from)
        {
            pv_output.WriteStartElement(NameMappingElement);
            pv_output.WriteAttributeString(NameAttribute, pv_device_from.Key);
            pv_output.WriteAttributeString(ValueIdAttribute, this.rm(pv_device_from.Value));
            pv_output.WriteEndElement();
        }

        /// <summary>
        /// Key and value become FirstIdAttribute and SecondIdAttribute, which OptionsReader passes
        /// to SetMappedId in the same order.
        /// </summary>
        private void WriteGuidPair(XmlWriter pv_output, KeyValuePair<Guid, Guid> pv_device_to)
        {
            pv_output.WriteStartElement(GuidPairElement);
            pv_output.WriteAttributeString(FirstIdAttribute, this.rm(pv_device_to.Key));
            pv_output.WriteAttributeString(SecondIdAttribute, this.rm(pv_device_to.Value));
            pv_output.WriteEndElement();
        }
    }
}
