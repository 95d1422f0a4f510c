/*
 * Serializes one ViewFilterSet to indented XML. A root entity element carries the set's scalar
 * values as attributes. A members element follows, with one member element per entry of Filters,
 * each holding its Condition's texts as dependencies and its SelectedValues as aliases. The public
 * static names are the vocabulary EntityReader uses to read the same document, and attribute
 * values pass through rm, rs and rq before they are written.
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
    class EntityWriter : XmlSerializerBase
    {
        private ViewFilterSet filterSet = null;

        /// <summary>
        /// Changing any of these values changes the format on both sides, so documents written
        /// under the old value stop matching what EntityReader looks for.
        /// </summary>
        public static String EntityElement = "IndexedRemark";

        public static String MembersElement = "RemarkSegments";
        public static String MemberElement = "RemarkSegment";

        public static String DependenciesElement = "FrontTexts";
        public static String DependencyElement = "FrontText";

        public static String AliasesElement = "BackTexts";
        public static String AliasElement = "BackText";

        public static String EntityIdAttribute = "RemarkUuid";
        public static String EntityNameAttribute = "CreateTime";
        public static String IsNegatedAttribute = "FontSize";
        public static String IsAbstractAttribute = "FontColorScheme";
        public static String NamespaceAttribute = "ArchiveName";
        public static String SourceIdAttribute = "BookUuid";
        public static String ParentIdAttribute = "FrontPageHeight";
        public static String CommentAttribute = "DeviceName";

        
        public static String MemberIdAttribute = "LeafUuid";
        public static String IsStaticAttribute = "IsDefFrontTexted";
        public static String IsVirtualAttribute = "IsDefBackTexted";
        public static String ValueIdAttribute = "UserChangedVersion";

        public static String DependencyNameAttribute = "FrontText";

        public static String AliasNameAttribute = "BackText";

        /**
         * <summary>
         * 构造函数
         * </summary>
         * <param name="pv_remark">要写入的数据。</param>
         */
        public EntityWriter(ViewFilterSet pv_remark)
        {
            this.filterSet = pv_remark;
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

            // XmlWriterSettings leaves CloseOutput false by default, so closing this writer
            // flushes it but leaves pv_output open for the caller.
            using (XmlWriter lv_writer = XmlWriter.Create(pv_output, lv_settings))
            {
                lv_writer.WriteStartDocument();
                lv_writer.WriteStartElement(EntityElement);

                // All eight attributes are always written. Only NamespaceAttribute and
                // CommentAttribute take raw strings; the rest are converted first.
                lv_writer.WriteAttributeString(EntityIdAttribute, this.rm(this.filterSet.Id));
                lv_writer.WriteAttributeString(EntityNameAttribute, this.rs(this.filterSet.Timestamp));
                lv_writer.WriteAttributeString(IsNegatedAttribute, this.rq(this.filterSet.IsNegated));
                lv_writer.WriteAttributeString(IsAbstractAttribute, this.rq(this.filterSet.IsHidden));
                lv_writer.WriteAttributeString(NamespaceAttribute, this.filterSet.Name);
                lv_writer.WriteAttributeString(SourceIdAttribute, this.rm(this.filterSet.Source.Id));
                lv_writer.WriteAttributeString(ParentIdAttribute, this.rm(this.filterSet.GroupFieldId));
                lv_writer.WriteAttributeString(CommentAttribute, this.filterSet.GroupFieldValue);


                lv_writer.WriteStartElement(MembersElement);
                // Entries are written in Filters order, and EntityReader adds them back in that
                // same order.
                foreach (ViewFilterEntry lv_remark_seg in this.filterSet.Filters)
                {
                    this.WriteMember(lv_writer, lv_remark_seg);
                }
                lv_writer.WriteEndElement();

                lv_writer.WriteEndElement();

                lv_writer.WriteEndDocument();
                lv_writer.Flush();
                lv_writer.Close();
            }
        }

        private void WriteMember(XmlWriter pv_output, ViewFilterEntry pv_remark_seg)
        {
            pv_output.WriteStartElement(MemberElement);
            pv_output.WriteAttributeString(MemberIdAttribute, this.rm(pv_remark_seg.Field.ItemId));
            pv_output.WriteAttributeString(IsStaticAttribute, this.rq(pv_remark_seg.IsPinned));
            pv_output.WriteAttributeString(IsVirtualAttribute, this.rq(pv_remark_seg.IsEnabled));
            // Condition is dereferenced here without a check, so every entry must have one. Its
            // dqq is written as the version id from which EntityReader rebuilds the Condition via
            // CreateFromValues, together with the dqr texts below.
            pv_output.WriteAttributeString(ValueIdAttribute, this.rm(pv_remark_seg.Condition.dqq));

            // Both text groups are written even when empty, which yields self-closing elements
            // that EntityReader skips through IsEmptyElement.
            pv_output.WriteStartElement(DependenciesElement);
            foreach (String lv_line in pv_remark_seg.Condition.dqr)
            {
                pv_output.WriteStartElement(DependencyElement);
                pv_output.WriteAttributeString(DependencyNameAttribute, lv_line);
                pv_output.WriteEndElement();
            }
            pv_output.WriteEndElement();

            pv_output.WriteStartElement(AliasesElement);
            // Aliases come from SelectedValues, which EntityReader feeds back one by one through
            // SelectValue.
            foreach (String lv_line in pv_remark_seg.SelectedValues)
            {
                pv_output.WriteStartElement(AliasElement);
                pv_output.WriteAttributeString(AliasNameAttribute, lv_line);
                pv_output.WriteEndElement();
            }
            pv_output.WriteEndElement();


            pv_output.WriteEndElement();
        }
    }
}
