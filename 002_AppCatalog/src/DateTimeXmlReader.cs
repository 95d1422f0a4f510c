/*
 * Reads one date-time attribute from the first element of an XML text stream. ReadDate stops at
 * the first element it meets. If that element is named pv_start_tag, ReadDateAttribute takes the
 * value from it. Any other name, or a stream with no element at all, ends in an
 * ApplicationException.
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
    class DateTimeXmlReader : XmlSerializerBase
    {
        /**
         * <summary>
         * 加载数据的函数。
         * </summary>
         * <param name="pv_input">输入流。</param>
         * <param name="pv_start_tag">开始读取的目标标签。</param>
         * <param name="pv_node">返回的时间访问的结点。</param>
         * <returns>成功则返回如果成功读取则返回读取到的时间，否则返回0001/1/1 1:1:1。</returns>
         */
        public static System.DateTime ReadDate(TextReader pv_input, String pv_start_tag, String pv_node)
        {
            using (XmlReader lv_reader = XmlReader.Create(pv_input))
            {
                while (lv_reader.Read())
                {
                    if (lv_reader.NodeType == XmlNodeType.Element)
                    {
                        if (lv_reader.Name == pv_start_tag)
                        {
                            return DateTimeXmlReader.ReadDateAttribute(lv_reader, pv_node);
                        }
                        else
                        {
                            // Only the first element is ever inspected, so a matching tag nested
                            // deeper in the document is never reached.
                            throw new System.ApplicationException("Unclosed node: " + lv_reader.Name + " except " + pv_start_tag);
                        }
                    }
                }
            }

            throw new System.ApplicationException("Can not find tag node " + pv_start_tag);
        }

        private static System.DateTime ReadDateAttribute(XmlReader pv_reader, String pv_node)
        {
            // Fallback kept when rt gives false for pv_node: it is in UTC, with year, month, day,
            // hour, minute and second all set to 1.
            System.DateTime lv_result = new System.DateTime(1, 1, 1, 1, 1, 1, System.DateTimeKind.Utc);

            if (rt(pv_reader, pv_node))
            {
                lv_result = sb(pv_reader, pv_node);
            }

            return lv_result;
        }
    }
}
