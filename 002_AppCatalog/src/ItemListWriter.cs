/*
 * Writes every ExportOptions of an ItemCatalog2, in Items order, as one entry element inside the
 * list and entries wrappers, with indentation. Name and DestinationPath are written as raw
 * strings, and the four boolean flags pass through rq. ItemListReader reads the same names back
 * into a catalog.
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
    class ItemListWriter : XmlSerializerBase
    {
        /// <summary>
        /// Names shared with ItemListReader; changing a value changes the format both classes
        /// expect.
        /// </summary>
        public static String ListElement = "UndoList";

        public static String EntriesElement = "UndoOperations";
        public static String EntryElement = "UndoOperation";
        public static String EntryNameAttribute = "Text";
        public static String EntryValueAttribute = "Html";
        public static String EntryEnabledAttribute = "DefExecAll";
        public static String EntryVisibleAttribute = "DefUndoAll";
        public static String EntryReadOnlyAttribute = "NeedUpdateAll";
        public static String EntryHiddenAttribute = "IsShowPerform";


        private ItemCatalog2 catalog = null;

        /**
         * <summary>
         * 构造函数
         * </summary>
         * <param name="pv_undo_list">要存储的列表</param>
         */
        public ItemListWriter(ItemCatalog2 pv_undo_list)
        {
            this.catalog = pv_undo_list;
        }

        /**
         * <summary>
         * 存储文件的方法
         * </summary>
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
                lv_writer.WriteStartElement(ListElement);
                // The entries wrapper is written even for an empty catalog. It then comes out as a
                // self-closing element, which ItemListReader returns from at once.
                lv_writer.WriteStartElement(EntriesElement);
                foreach (ExportOptions lv_undo in this.catalog.Items)
                {
                    this.WriteEntry(lv_writer, lv_undo);
                }
                lv_writer.WriteEndElement();
                lv_writer.WriteEndElement();

                lv_writer.WriteEndDocument();
                lv_writer.Flush();
                lv_writer.Close();
            }
        }

        private void WriteEntry(XmlWriter pv_output, ExportOptions pv_undo)
        {
            pv_output.WriteStartElement(EntryElement);
            pv_output.WriteAttributeString(EntryNameAttribute, pv_undo.Name);
            pv_output.WriteAttributeString(EntryValueAttribute, pv_undo.DestinationPath);
            // Synchronize, Deduplicate, Archive and BuildIndex fill the reader's third to sixth
            // ExportOptions constructor arguments, in that order.
            pv_output.WriteAttributeString(EntryEnabledAttribute, rq(pv_undo.Synchronize));
            pv_output.WriteAttributeString(EntryVisibleAttribute, rq(pv_undo.Deduplicate));
            pv_output.WriteAttributeString(EntryReadOnlyAttribute, rq(pv_undo.Archive));
            pv_output.WriteAttributeString(EntryHiddenAttribute, rq(pv_undo.BuildIndex));
            pv_output.WriteEndElement();
        }
    }
}
