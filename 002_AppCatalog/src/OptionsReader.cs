/*
 * Loads an OptionsStore from XML in OptionsWriter's format. ReadDocument requires the first
 * element to be the options element. ReadOptions checks its owner id and copies the store-level
 * attributes onto the store. It then copies the rest onto the OptionSet from GetCursor and reads
 * three child groups. Name mappings and id pairs go into the store one by one through SetIdByName
 * and SetMappedId, while extra items are gathered into the set's Tags. The set is passed to
 * ReplaceOptionSet only after all children are read.
 */
using System;
using System.Xml;
using System.IO;

namespace App.Catalog
{
    /**
     * <summary>
     * 加载文件。
     * </summary>
     */
    class OptionsReader : XmlSerializerBase
    {
        /// <summary>
        /// Source stream, which ReadDocument wraps in a new XmlReader.
        /// </summary>
        private TextReader input = null;
        /// <summary>
        /// Target store, updated in place as attributes and mappings are read.
        /// </summary>
        private OptionsStore store = null;

        /**
         * <summary>
         * 构造函数
         * </summary>
         * <param name="pv_input">输入流</param>
         * <param name="pv_remark">要加载到的数据</param>
         */
        public OptionsReader(TextReader pv_input, OptionsStore pv_remark)
        {
            this.input = pv_input;
            this.store = pv_remark;
        }

        /**
         * <summary>
         * 加载数据的函数。
         * </summary>
         */
        public void ReadDocument()
        {
            using (XmlReader lv_reader = XmlReader.Create(this.input))
            {
                while (lv_reader.Read())
                {
                    if (lv_reader.NodeType == XmlNodeType.Element)
                    {
                        if (lv_reader.Name == OptionsWriter.OptionsElement)
                        {
                            this.ReadOptions(lv_reader);
                        }
                        else
                        {
                            throw new System.ApplicationException("Unclosed node: " + lv_reader.Name + " except " + OptionsWriter.OptionsElement);
                        }
                    }
                }
            }
        }

        private void ReadOptions(XmlReader pv_reader)
        {
            // Captured before any attribute is read and used as the guard of the child loop. A
            // self-closing options element therefore skips the children and goes straight to
            // ReplaceOptionSet.
            bool lv_is_empty = pv_reader.IsEmptyElement;

            // The owner check comes first, so a document for another profile is rejected before
            // the store is touched. A document without the attribute is accepted.
            if (rt(pv_reader, OptionsWriter.ProjectIdAttribute))
            {
                if (rv(pv_reader, OptionsWriter.ProjectIdAttribute) != this.store.ProfileId)
                {
                    throw new System.ApplicationException(OptionsWriter.ProjectIdAttribute + " is not belongs to this remark.");
                }
            }

            // Optional store attributes, paired as OptionsWriter writes them: ReadOnlyAttribute
            // carries IsVisible, OutputPathAttribute DisplayName, CreatedAtAttribute LastSaved,
            // TypeIdAttribute RootId, SourceIdAttribute ParentId and ParentIdAttribute OwnerId.
            // Absent attributes leave the store's values as they were.
            if (rt(pv_reader, OptionsWriter.ReadOnlyAttribute))
                this.store.IsVisible = rz(pv_reader, OptionsWriter.ReadOnlyAttribute);

            // OptionsWriter omits this attribute when DisplayName is null, so such a document
            // keeps the DisplayName the store already had.
            if (rt(pv_reader, OptionsWriter.OutputPathAttribute))
                this.store.DisplayName= ru(pv_reader, OptionsWriter.OutputPathAttribute);

            if (rt(pv_reader, OptionsWriter.CreatedAtAttribute))
                this.store.LastSaved = sb(pv_reader, OptionsWriter.CreatedAtAttribute);

            if (rt(pv_reader, OptionsWriter.TypeIdAttribute))
                this.store.RootId = rv(pv_reader, OptionsWriter.TypeIdAttribute);

            if (rt(pv_reader, OptionsWriter.SourceIdAttribute))
                this.store.ParentId = rv(pv_reader, OptionsWriter.SourceIdAttribute);

            if (rt(pv_reader, OptionsWriter.ParentIdAttribute))
                this.store.OwnerId = rv(pv_reader, OptionsWriter.ParentIdAttribute);

            // Attributes from here on go to the option set rather than to the store itself.
            OptionSet lv_dance_remark = this.store.GetCursor();
            
            // As on the store, each attribute is applied only when rt gives true. The names pair
            // with properties exactly as OptionsWriter writes them; for example,
            // IsRequiredAttribute carries IsHidden and KindAttribute carries RetentionCount.
            if (rt(pv_reader, OptionsWriter.IsDefaultAttribute))
                lv_dance_remark.UseCustomValues = rz(pv_reader, OptionsWriter.IsDefaultAttribute);

            if (rt(pv_reader, OptionsWriter.DefaultIdAttribute))
                lv_dance_remark.ProfileId = rv(pv_reader, OptionsWriter.DefaultIdAttribute);

            if (rt(pv_reader, OptionsWriter.DefaultNameAttribute))
                lv_dance_remark.Caption = ru(pv_reader, OptionsWriter.DefaultNameAttribute);

            if (rt(pv_reader, OptionsWriter.DefaultValueAttribute))
                lv_dance_remark.Name = ru(pv_reader, OptionsWriter.DefaultValueAttribute);

            if (rt(pv_reader, OptionsWriter.IsRequiredAttribute))
                lv_dance_remark.IsHidden = rz(pv_reader, OptionsWriter.IsRequiredAttribute);

            if (rt(pv_reader, OptionsWriter.IsOptionalAttribute))
                lv_dance_remark.IsReadOnly = rz(pv_reader, OptionsWriter.IsOptionalAttribute);

            if (rt(pv_reader, OptionsWriter.IsHiddenAttribute))
                lv_dance_remark.IsLocked = rz(pv_reader, OptionsWriter.IsHiddenAttribute);

            if (rt(pv_reader, OptionsWriter.OwnerIdAttribute))
                lv_dance_remark.DefaultTargetId = rv(pv_reader, OptionsWriter.OwnerIdAttribute);

            // OptionsWriter writes RetentionCount through rn; here it is read back through rw.
            if (rt(pv_reader, OptionsWriter.KindAttribute))
                lv_dance_remark.RetentionCount = rw(pv_reader, OptionsWriter.KindAttribute);

            if (rt(pv_reader, OptionsWriter.LabelAttribute))
                lv_dance_remark.Notes = ru(pv_reader, OptionsWriter.LabelAttribute);

            // The loop starts on the options start tag, and the first Read moves into its content.
            // It skips non-element nodes and stops on the options end tag.
            while (!lv_is_empty && (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != OptionsWriter.OptionsElement))
            {
                pv_reader.Read();
                if (pv_reader.NodeType == XmlNodeType.Element)
                {
                    if (pv_reader.Name == OptionsWriter.NameMappingsElement)
                    {
                        this.ReadNameMappings(pv_reader);
                    }
                    else if (pv_reader.Name == OptionsWriter.GuidPairsElement)
                    { 
                        this.ReadGuidPairs(pv_reader);
                    }
                    else if (pv_reader.Name == OptionsWriter.ExtraItemsElement)
                    {
                        this.ReadExtraItems(pv_reader, lv_dance_remark);
                    }
                    else
                    {
                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + OptionsWriter.NameMappingsElement + ".");
                    }
                }
            }

            // Reached only when the whole element has been read. An earlier exception skips this
            // call but leaves the store-level values already assigned.
            this.store.ReplaceOptionSet(lv_dance_remark);
        }

        /// <summary>
        /// Each mapping needs both its name and its id, and SetIdByName receives them as soon as
        /// the element is read. If a later mapping fails, the earlier ones have already been passed
        /// to the store.
        /// </summary>
        private void ReadNameMappings(XmlReader pv_reader)
        {
            if (pv_reader.IsEmptyElement)
                return;

            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != OptionsWriter.NameMappingsElement)
            {
            pv_reader.Read();
            if (pv_reader.NodeType == XmlNodeType.Element)
            {
                if (pv_reader.Name == OptionsWriter.NameMappingElement)
                {
                    String lv_device_name;
                    Guid lv_from_remark_uuid;

                    if (rt(pv_reader, OptionsWriter.NameAttribute))
                    {
                        lv_device_name = ru(pv_reader, OptionsWriter.NameAttribute);
                    }
                    else
                    {
                        throw new System.ApplicationException(OptionsWriter.NameAttribute + " field is not found in node: " + OptionsWriter.NameMappingElement + ".");
                    }

                    if (rt(pv_reader, OptionsWriter.ValueIdAttribute))
                    {
                        lv_from_remark_uuid = rv(pv_reader, OptionsWriter.ValueIdAttribute);
                    }
                    else
                    {
                        throw new System.ApplicationException(OptionsWriter.ValueIdAttribute + " field is not found in node: " + OptionsWriter.NameMappingElement + ".");
                    }

                    this.store.SetIdByName(lv_device_name, lv_from_remark_uuid);
                }
                    else
                {
                    // Only name mapping elements are allowed inside the mappings group.
                    throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + OptionsWriter.NameMappingElement);
                }
            }
            }
        }

        /// <summary>
        /// Same pattern for id pairs: FirstIdAttribute and SecondIdAttribute are both required and
        /// are passed to SetMappedId in that order. OptionsWriter writes them from the key and
        /// value of each MappedIds entry.
        /// </summary>
        private void ReadGuidPairs(XmlReader pv_reader)
        {
            if (pv_reader.IsEmptyElement)
                return;

            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != OptionsWriter.GuidPairsElement)
            {
                pv_reader.Read();
                if (pv_reader.NodeType == XmlNodeType.Element)
                {
                    if (pv_reader.Name == OptionsWriter.GuidPairElement)
                    {
                        Guid lv_device_uuid;
                        Guid lv_to_remark_uuid;

                        if (rt(pv_reader, OptionsWriter.FirstIdAttribute))
                        {
                            lv_device_uuid = rv(pv_reader, OptionsWriter.FirstIdAttribute);
                        }
                        else
                        {
                            throw new System.ApplicationException(OptionsWriter.FirstIdAttribute + " field is not found in node: " + OptionsWriter.GuidPairElement + ".");
                        }

                        if (rt(pv_reader, OptionsWriter.SecondIdAttribute))
                        {
                            lv_to_remark_uuid = rv(pv_reader, OptionsWriter.SecondIdAttribute);
                        }
                        else
                        {
                            throw new System.ApplicationException(OptionsWriter.SecondIdAttribute + " field is not found in node: " + OptionsWriter.GuidPairElement + ".");
                        }

                        this.store.SetMappedId(lv_device_uuid, lv_to_remark_uuid);
                    }
                    else
                    {
                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + OptionsWriter.GuidPairElement);
                    }
                }
            }
        }

        private void ReadExtraItems(XmlReader pv_reader, OptionSet pv_dance_remark)
        {
            // A self-closing group returns without assigning Tags, so the option set keeps
            // whatever Tags it already had. OptionsWriter writes such a group whenever Tags is
            // empty.
            if (pv_reader.IsEmptyElement)
                return;

            // Values are collected first and assigned to Tags as one array once the group's end
            // tag is reached.
            System.Collections.Generic.List<String> lv_device_remarks = new System.Collections.Generic.List<String>();
            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != OptionsWriter.ExtraItemsElement)
            {
                pv_reader.Read();
                if (pv_reader.NodeType == XmlNodeType.Element)
                {
                    if (pv_reader.Name == OptionsWriter.ExtraItemElement)
                    {
                        String lv_device_remark = ru(pv_reader, OptionsWriter.ExtraItemValueAttribute);
                        lv_device_remarks.Add(lv_device_remark);
                    }
                    else
                    {
                        // Only extra item elements are allowed inside this group.
                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + OptionsWriter.ExtraItemElement);
                    }
                }
            }

            pv_dance_remark.Tags = lv_device_remarks.ToArray();
        }
    }
}
