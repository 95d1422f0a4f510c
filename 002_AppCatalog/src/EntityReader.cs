/*
 * Rebuilds one ViewFilterSet, tied to a given Record, from XML in the format named by
 * EntityWriter's fields. FindEntity requires the first element to be the entity element and hands
 * it to ReadEntity, which checks the id, creates the set and copies the header attributes. Unless
 * only the header is wanted, it then walks the members element, where ReadMembers turns each
 * member into a ViewFilterEntry and ReadTextGroup gathers its texts. The result field is shared by
 * these methods, and ReadMembers relies on ReadEntity having set it. Unexpected elements and
 * missing required attributes raise ApplicationException.
 */
using System;
using System.IO;
using System.Xml;

namespace App.Catalog
{
    /**
     * <summary>
     * 加载文件。
     * </summary>
     */
    class EntityReader : XmlSerializerBase
    {
        /// <summary>
        /// Passed to every ViewFilterSet created here, and asked through GetField for the field
        /// behind each member id.
        /// </summary>
        private Record record = null;
        /// <summary>
        /// Source stream, which FindEntity wraps in a new XmlReader on each call.
        /// </summary>
        private TextReader input = null;
        /// <summary>
        /// Entity under construction: cleared at the start of FindEntity and created in ReadEntity
        /// once the id has matched.
        /// </summary>
        private ViewFilterSet result = null;

        /**
         * <summary>
         * 构造函数
         * </summary>
         * <param name="pv_general_book">所属的记录</param>
         * <param name="pv_input">输入流</param>
         */
        public EntityReader(Record pv_general_book, TextReader pv_input)
        {
            this.record = pv_general_book;
            this.input = pv_input;
        }

        /**
         * <summary>
         * 加载数据的函数。
         * </summary>
         * <param name="pv_only_load_target_remark">是否只加载目标对象的属性。</param>
         * <param name="pv_target_remark_uuid">目标对象的UUID。</param>
         * <returns>返回读取到的对象，未读取到则返回null。</returns>
         */
        public ViewFilterSet FindEntity(bool pv_only_load_target_remark, Guid pv_target_remark_uuid)
        {
            // A stream with no element at all leaves this null, so FindEntity returns null instead
            // of throwing.
            this.result = null;
            using (XmlReader lv_reader = XmlReader.Create(this.input))
            {
                while (lv_reader.Read())
                {
                    if (lv_reader.NodeType == XmlNodeType.Element)
                    {
                        if (lv_reader.Name == EntityWriter.EntityElement)
                        {
                            // ReadEntity returns false only in header-only mode. Returning at once
                            // leaves the members unread and the reader still on the entity start
                            // tag.
                            if (this.ReadEntity(lv_reader, pv_only_load_target_remark, pv_target_remark_uuid) == false)
                                return result;
                        }
                        else
                        {
                            throw new System.ApplicationException("Unclosed node: " + lv_reader.Name + " except " + EntityWriter.EntityElement);
                        }
                    }
                }
            }
            return this.result;
        }

        private bool ReadEntity(XmlReader pv_reader, bool pv_only_load_target_remark, Guid pv_target_remark_uuid)
        {
            // The id attribute is required and must equal pv_target_remark_uuid. The set is
            // created only after that check, so a mismatch leaves result null while the exception
            // propagates.
            if (rt(pv_reader, EntityWriter.EntityIdAttribute))
            {
                Guid lv_remark_uuid = rv(pv_reader, EntityWriter.EntityIdAttribute);
                if (lv_remark_uuid != pv_target_remark_uuid)
                {
                    throw new System.ApplicationException(EntityWriter.EntityIdAttribute + " field of XML element is not match " + EntityWriter.EntityElement + ".");
                }

                result = new ViewFilterSet(lv_remark_uuid, this.record);
            }
            else
            {
                throw new System.ApplicationException(EntityWriter.EntityIdAttribute + " field is not found in node: " + EntityWriter.EntityElement + ".");
            }

            // Each optional attribute below overwrites a property only when rt gives true, so
            // absent ones keep the values the new ViewFilterSet started with. The pairs match
            // EntityWriter.WriteDocument; for example, EntityNameAttribute carries Timestamp and
            // ParentIdAttribute carries GroupFieldId.
            if (rt(pv_reader, EntityWriter.NamespaceAttribute))
                this.result.Name = ru(pv_reader, EntityWriter.NamespaceAttribute);

            // The source id is only compared with result.Source.Id and never assigned, so a
            // document written for another source is rejected here.
            if (rt(pv_reader, EntityWriter.SourceIdAttribute))
            {
                if (rv(pv_reader, EntityWriter.SourceIdAttribute) != this.result.Source.Id)
                {
                    throw new System.ApplicationException(EntityWriter.SourceIdAttribute + " field is not match this book.");
                }
            }

            if (rt(pv_reader, EntityWriter.ParentIdAttribute))
                this.result.GroupFieldId = rv(pv_reader, EntityWriter.ParentIdAttribute);

            if (rt(pv_reader, EntityWriter.CommentAttribute))
                this.result.GroupFieldValue = ru(pv_reader, EntityWriter.CommentAttribute);


            if (rt(pv_reader, EntityWriter.EntityNameAttribute))
                this.result.Timestamp = sb(pv_reader, EntityWriter.EntityNameAttribute);

            if (rt(pv_reader, EntityWriter.IsAbstractAttribute))
                this.result.IsHidden = rz(pv_reader, EntityWriter.IsAbstractAttribute);

            if (rt(pv_reader, EntityWriter.IsNegatedAttribute))
                this.result.IsNegated = rz(pv_reader, EntityWriter.IsNegatedAttribute);

            // Header-only callers stop here, and the false return tells FindEntity to return
            // immediately.
            if (pv_only_load_target_remark)
                return false;

            // A self-closing entity element has no end tag for the loop below to stop on.
            if (pv_reader.IsEmptyElement)
                return true;

            // The reader starts on the entity start tag, so the first Read moves into its content.
            // Text and other non-element nodes are skipped, and only the members element may
            // appear as a child.
            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != EntityWriter.EntityElement)
            {
                pv_reader.Read();
                if (pv_reader.NodeType == XmlNodeType.Element)
                {
                    if (pv_reader.Name == EntityWriter.MembersElement)
                    {
                        this.ReadMembers(pv_reader);
                    }
                    else
                    {
                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + EntityWriter.MembersElement + ".");
                    }
                }
            }

            return true;
        }

        private void ReadMembers(XmlReader pv_reader)
        {
            // A self-closing members element has no end tag, so the loop below would otherwise
            // read past it.
            if (pv_reader.IsEmptyElement)
                return;

            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != EntityWriter.MembersElement)
            {
                pv_reader.Read();
                if (pv_reader.NodeType == XmlNodeType.Element)
                {
                    if (pv_reader.Name == EntityWriter.MemberElement)
                    {
                        FieldRecord lv_leaf;
                        // Defaults used when the attributes are absent: both flags true and no
                        // version. Without a version, no Condition is built below.
                        bool lv_is_defult_front_texted = true;
                        bool lv_is_defult_back_texted = true;
                        Guid? lv_user_changed_version = null;

                        System.Collections.Generic.List<String> lv_front = new System.Collections.Generic.List<String>();
                        System.Collections.Generic.List<String> lv_back = new System.Collections.Generic.List<String>();

                        if (rt(pv_reader, EntityWriter.MemberIdAttribute))
                        {
                            Guid lv_uuid = rv(pv_reader, EntityWriter.MemberIdAttribute);
                            // The member id is required, and GetField resolves it against the
                            // record before the rest of the element is read.
                            lv_leaf = this.record.GetField(lv_uuid);
                        }
                        else
                        {
                            throw new System.ApplicationException(EntityWriter.MemberIdAttribute + " field is not found in node: " + EntityWriter.MemberElement + ".");
                        }

                        // EntityWriter writes IsPinned into IsStaticAttribute and IsEnabled into
                        // IsVirtualAttribute, and the two flags reach the ViewFilterEntry
                        // constructor in that order.
                        if (rt(pv_reader, EntityWriter.IsStaticAttribute))
                            lv_is_defult_front_texted = rz(pv_reader, EntityWriter.IsStaticAttribute);

                        if (rt(pv_reader, EntityWriter.IsVirtualAttribute))
                            lv_is_defult_back_texted = rz(pv_reader, EntityWriter.IsVirtualAttribute);

                        if (rt(pv_reader, EntityWriter.ValueIdAttribute))
                        {
                            Guid lv_uuid = rv(pv_reader, EntityWriter.ValueIdAttribute);
                            lv_user_changed_version = lv_uuid;
                        }

                        // A self-closing member leaves both text lists empty.
                        if (!pv_reader.IsEmptyElement)
                        {
                            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != EntityWriter.MemberElement)
                            {
                                pv_reader.Read();
                                if (pv_reader.NodeType == XmlNodeType.Element)
                                {
                                    if (pv_reader.Name == EntityWriter.DependenciesElement)
                                    {
                                        // Dependency texts collect into lv_front and alias texts
                                        // into lv_back, each in document order.
                                        this.ReadTextGroup(pv_reader, EntityWriter.DependenciesElement, EntityWriter.DependencyElement, EntityWriter.DependencyNameAttribute, lv_front);
                                    }
                                    else if (pv_reader.Name == EntityWriter.AliasesElement)
                                    {
                                        this.ReadTextGroup(pv_reader, EntityWriter.AliasesElement, EntityWriter.AliasElement, EntityWriter.AliasNameAttribute, lv_back);
                                    }
                                    else
                                    {
                                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + EntityWriter.DependenciesElement + ".");
                                    }
                                }
                            }
                        }

                        ViewFilterEntry lv_remark_seg = new ViewFilterEntry(lv_leaf, lv_is_defult_front_texted, lv_is_defult_back_texted);
                        // The entry is added to the set before its Condition and selected values
                        // are applied to it.
                        this.result.AddFilter(lv_remark_seg);
                        // Front texts are used only together with a version id; without one they
                        // are read and dropped. EntityWriter always writes the version attribute,
                        // so its own documents always reach CreateFromValues.
                        if (lv_user_changed_version != null)
                            lv_remark_seg.Condition = CriterionFactory.Instance.CreateFromValues(lv_user_changed_version.Value, lv_front);

                        // Each alias text is passed to SelectValue in the order it appeared.
                        foreach (String lv_line in lv_back)
                            lv_remark_seg.SelectValue(lv_line);
                    }
                    else
                    {
                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + EntityWriter.MemberElement);
                    }
                }
            }
        }

        /// <summary>
        /// Shared loop for both text groups. It reads pv_node children of pv_group until the
        /// group's end tag and appends each child's pv_field attribute to pv_part. The attribute is
        /// required, any other child element throws, and a self-closing group adds nothing.
        /// </summary>
        private void ReadTextGroup(XmlReader pv_reader, String pv_group, String pv_node, String pv_field, System.Collections.Generic.List<String> pv_part)
        {
            if (pv_reader.IsEmptyElement)
                return;

            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != pv_group)
            {
                pv_reader.Read();
                if (pv_reader.NodeType == XmlNodeType.Element)
                {
                    if (pv_reader.Name == pv_node)
                    {
                        if (rt(pv_reader, pv_field))
                        {
                            String lv_text = ru(pv_reader, pv_field);
                            pv_part.Add(lv_text);
                        }
                        else
                        {
                            throw new System.ApplicationException(pv_field + " field is not found in node: " + pv_node + ".");
                        }
                    }
                    else
                    {
                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + pv_node);
                    }
                }
            }

        }
    }
}
