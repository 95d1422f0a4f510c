/*
 * Fills an ItemCatalog2 from XML in ItemListWriter's format. ReadDocument requires the first
 * element to be the list element, and ReadList accepts only entries elements inside it.
 * ReadEntries turns each entry element into an ExportOptions and passes it to the catalog through
 * AddItem, in document order. Items are added as they are read, so an exception part way through
 * leaves the earlier items in the catalog.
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
    class ItemListReader : XmlSerializerBase
    {
        /// <summary>
        /// Source stream, which ReadDocument wraps in a new XmlReader.
        /// </summary>
        private TextReader input = null;
        /// <summary>
        /// Target list; ReadDocument only adds to it and never clears it first.
        /// </summary>
        private ItemCatalog2 catalog = null;

        /**
         * <summary>
         * 构造函数
         * </summary>
         * <param name="pv_input">输入流</param>
         * <param name="pv_undo_list">要加载到的列表</param>
         */
        public ItemListReader(TextReader pv_input, ItemCatalog2 pv_undo_list)
        {
            this.input = pv_input;
            this.catalog = pv_undo_list;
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
                        if (lv_reader.Name == ItemListWriter.ListElement)
                        {
                            this.ReadList(lv_reader);
                        }
                        else
                        {
                            // Any root element other than the list element is rejected.
                            throw new System.ApplicationException("Unclosed node: " + lv_reader.Name + " except " + ItemListWriter.ListElement);
                        }
                    }
                }
            }
        }

        private void ReadList(XmlReader pv_reader)
        {
            // A self-closing list element has no end tag for the loop below to stop on.
            if (pv_reader.IsEmptyElement)
                return;

            // The loop starts on the list start tag, and the first Read moves into its content.
            // Non-element nodes are passed over, and the loop ends on the list's end tag.
            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != ItemListWriter.ListElement)
            {
                pv_reader.Read();
                if (pv_reader.NodeType == XmlNodeType.Element)
                {
                    if (pv_reader.Name == ItemListWriter.EntriesElement)
                    {
                        this.ReadEntries(pv_reader);
                    }
                    else
                    {
                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + ItemListWriter.EntriesElement + ".");
                    }
                }
            }
        }

        private void ReadEntries(XmlReader pv_reader)
        {
            // A self-closing entries element has no end tag, so the loop below would otherwise run
            // past it.
            if (pv_reader.IsEmptyElement)
                return;

            while (pv_reader.NodeType != XmlNodeType.EndElement || pv_reader.Name != ItemListWriter.EntriesElement)
            {
                pv_reader.Read();
                if (pv_reader.NodeType == XmlNodeType.Element)
                {
                    if (pv_reader.Name == ItemListWriter.EntryElement)
                    {
                        String lv_text;
                        String lv_html;
                        // Flag defaults for absent attributes: the first true, the other three
                        // false. ItemListWriter always writes all four, filling them from
                        // Synchronize, Deduplicate, Archive and BuildIndex, so the defaults matter
                        // only for documents that omit them.
                        bool lv_def_exec_all = true;
                        bool lv_def_undo_all = false;
                        bool lv_need_update_all = false;
                        bool lv_is_show_prerform = false;

                        // Name and value are both required; ItemListWriter writes them from Name
                        // and DestinationPath.
                        if (rt(pv_reader, ItemListWriter.EntryNameAttribute))
                        {
                            lv_text = ru(pv_reader, ItemListWriter.EntryNameAttribute);
                        }
                        else
                        {
                            throw new System.ApplicationException(ItemListWriter.EntryNameAttribute + " field is not found in node: " + ItemListWriter.EntryElement + ".");
                        }

                        if (rt(pv_reader, ItemListWriter.EntryValueAttribute))
                        {
                            lv_html = ru(pv_reader, ItemListWriter.EntryValueAttribute);
                        }
                        else
                        {
                            throw new System.ApplicationException(ItemListWriter.EntryValueAttribute + " field is not found in node: " + ItemListWriter.EntryElement + ".");
                        }

                        if (rt(pv_reader, ItemListWriter.EntryEnabledAttribute))
                            lv_def_exec_all = rz(pv_reader, ItemListWriter.EntryEnabledAttribute);

                        if (rt(pv_reader, ItemListWriter.EntryVisibleAttribute))
                            lv_def_undo_all = rz(pv_reader, ItemListWriter.EntryVisibleAttribute);

                        if (rt(pv_reader, ItemListWriter.EntryReadOnlyAttribute))
                            lv_need_update_all = rz(pv_reader, ItemListWriter.EntryReadOnlyAttribute);

                        if (rt(pv_reader, ItemListWriter.EntryHiddenAttribute))
                            lv_is_show_prerform = rz(pv_reader, ItemListWriter.EntryHiddenAttribute);

                        // Constructor arguments follow the order text, value, then the four flags
                        // as read above.
                        this.catalog.AddItem(new ExportOptions(lv_text, lv_html, lv_def_exec_all, lv_def_undo_all, lv_need_update_all, lv_is_show_prerform));
                    }
                    else
                    {
                        // Only entry elements may appear inside the entries element.
                        throw new System.ApplicationException("Unclosed node: " + pv_reader.Name + " except " + ItemListWriter.EntryElement);
                    }
                }
            }
        }
    }
}
