/*
 * IViewDesigner implementation that turns ReportBuilder's calls into an indented XML document,
 * with element names, attributes and style text taken from the string table. WriteReportTo stores
 * the XmlWriter in a field, and every designer method writes through it. BeginReport leaves two
 * elements open, and ReorderColumns leaves two more. SetDefaultColumns closes the latter pair, and
 * Refresh closes the first pair and ends the document, which is why ReportBuilder's call order
 * matters.
 */
using CymeNex.Database;
using CymeNex.Design.View;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Support
{
    internal class XmlReportWriter : IViewDesigner
    {
        /// <summary>
        /// Null until the first WriteReportTo, and still referring to the closed writer after it
        /// returns.
        /// </summary>
        private XmlWriter xmlWriter;
        private DateTime creationTime;

        internal DateTime CreationTime
        {
            get { return creationTime; }
            private set { creationTime = value; }
        }

        /// <summary>
        /// The default creation time is the current local time.
        /// </summary>
        public XmlReportWriter()
            : this(DateTime.Now)
        {
        }

        internal XmlReportWriter(DateTime creationTime)
        {
            CreationTime = creationTime;
        }

        public string GetViewName (CymeNex.Design.View.View view)
        {
            return ReportBuilder.GetViewName(view);
        }

        /// <summary>
        /// These colour values are table entries spliced into the style text in BeginReport.
        /// FooterRuleColor and HeaderRuleColor read the same entry.
        /// </summary>
        private string DefaultColor { get { return StringTable.GetString(19270); } }
        private string LabelColor { get { return StringTable.GetString(19265); } }
        private string BlockColor { get { return StringTable.GetString(19276); } }
        private string FooterRuleColor { get { return StringTable.GetString(19319); } } 
        private string HeaderRuleColor { get { return StringTable.GetString(19319); } } 
        private string SubtotalColor { get { return StringTable.GetString(19315); } } 

        public int WriteReport(System.IO.TextWriter textWriter, CymeNex.Design.View.View view, SortOptions options)
        {
            // The public entry point always checks that the database is linked; ViewExportService
            // calls WriteReportTo directly with the check off.
            return WriteReportTo(textWriter, view, options, checkRegistration: true);
        }

        internal int WriteReportTo(System.IO.TextWriter textWriter, CymeNex.Design.View.View view, SortOptions options, bool checkRegistration)
        {
            if (checkRegistration && (view.ParentTable.ParentDatabase.IsLinked == false))
                throw new ReportDisabledException(StringTable.GetString(19099));

            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = StringTable.GetString(10917);
            // With the declaration omitted, the WriteStartDocument call in BeginReport writes no
            // XML declaration.
            settings.OmitXmlDeclaration = true;

            using (var writer = XmlWriter.Create(textWriter, settings))
            {
                xmlWriter = writer;
                var builder = new ReportBuilder(CreationTime);
                // ReportBuilder calls back into the explicit IViewDesigner methods below, and all
                // of them write through xmlWriter. The returned count is the number of view rows.
                int count = builder.WriteReportBody(this, view, options);
                // CloseOutput is left at its default, so closing the XmlWriter leaves textWriter
                // open for the caller to dispose.
                xmlWriter.Flush();
                xmlWriter.Close();
                return count;
            }
        }

        void IViewDesigner.BeginReport(string title, IReadOnlyList<ViewColumn> columns)
        {
            xmlWriter.WriteStartDocument();
            // The root element is created with a namespace and carries one attribute; it stays
            // open until Refresh.
            xmlWriter.WriteStartElement(StringTable.GetString(1644), StringTable.GetString(1559));
            xmlWriter.WriteAttributeString(StringTable.GetString(1546), StringTable.GetString(1586));

            xmlWriter.WriteStartElement(StringTable.GetString(1596));

            xmlWriter.WriteStartElement(StringTable.GetString(1575));
            xmlWriter.WriteString(title);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(StringTable.GetString(1569));
            xmlWriter.WriteAttributeString(StringTable.GetString(1579), StringTable.GetString(1750));
            // The style text is built by concatenation and written with WriteString, so the
            // XmlWriter escapes any markup characters in it rather than emitting child elements.
            string markup = StringTable.GetString(16094);
            markup += StringTable.GetString(19327);
            markup += StringTable.GetString(19209);
            markup = markup + StringTable.GetString(19415) + DefaultColor + StringTable.GetString(19399);
            markup = markup + StringTable.GetString(19369) + HeaderRuleColor + StringTable.GetString(18521);
            markup += StringTable.GetString(18555);
            markup = markup + StringTable.GetString(18460) + LabelColor + StringTable.GetString(18444);
            markup = markup + StringTable.GetString(18657) + BlockColor + StringTable.GetString(18577);
            markup = markup + StringTable.GetString(18593) + FooterRuleColor + StringTable.GetString(18769);
            markup = markup + StringTable.GetString(18736) + HeaderRuleColor + StringTable.GetString(18720);
            markup = markup + StringTable.GetString(18829) + SubtotalColor + StringTable.GetString(18872);
            markup += StringTable.GetString(18851);
            markup += StringTable.GetString(17926);

            // Adds one fragment per data column, keyed by the column index and carrying its
            // alignment; with no columns, only the fixed part is written.
            for (int index = 0; index < columns.Count; index++) 
            {
                markup = markup + StringTable.GetString(18169) + index.ToString() + StringTable.GetString(18145) + GetAlignmentMarkup(columns[index]) + StringTable.GetString(18872);
            } 
            xmlWriter.WriteString(markup);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            // This element is left open. RenameView, WriteNote, HideColumns and SetTitle write
            // inside it, and Refresh closes it.
            xmlWriter.WriteStartElement(StringTable.GetString(100));
        }

        void IViewDesigner.RenameView(string title, string subtitle)
        {
            // Title and subtitle go into two sibling elements, and the subtitle element carries
            // the same attribute pair that SetTitle uses.
            xmlWriter.WriteStartElement(StringTable.GetString(18066));
            xmlWriter.WriteString(title);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(StringTable.GetString(111));
            xmlWriter.WriteAttributeString(StringTable.GetString(109), StringTable.GetString(18079));
            xmlWriter.WriteString(subtitle);
            xmlWriter.WriteEndElement();
        }

        void IViewDesigner.WriteNote(string text)
        {
            xmlWriter.WriteStartElement(StringTable.GetString(18074));
            xmlWriter.WriteString(text);
            xmlWriter.WriteEndElement();
        }

        void IViewDesigner.HideColumns(IReadOnlyList<string> descriptions)
        {
            xmlWriter.WriteStartElement(StringTable.GetString(18074));
            // A fixed note precedes the descriptions, which follow as one element each, in list
            // order.
            xmlWriter.WriteString(StringTable.GetString(18055));
            xmlWriter.WriteEndElement();
            for (int index = 0; index < descriptions.Count; index++)
            {
                xmlWriter.WriteStartElement(StringTable.GetString(18061));
                xmlWriter.WriteString(descriptions[index]);
                xmlWriter.WriteEndElement();
            } 
        }

        void IViewDesigner.ReorderColumns(IReadOnlyList<ViewColumn> columns)
        {
            // Opens an outer element and a heading section with one cell per column. Each cell's
            // attribute is a table prefix followed by the index, so index 0 gives the prefix plus
            // "0". The heading section and its row close at the end of this method.
            xmlWriter.WriteStartElement(StringTable.GetString(62));
            xmlWriter.WriteStartElement(StringTable.GetString(18058));
            xmlWriter.WriteStartElement(StringTable.GetString(56));
            for (int index = 0; index < columns.Count; index++)
            {
                xmlWriter.WriteStartElement(StringTable.GetString(18100));
                xmlWriter.WriteStartElement(StringTable.GetString(18097));
                xmlWriter.WriteAttributeString(StringTable.GetString(109), StringTable.GetString(18109) + index.ToString());
                xmlWriter.WriteString(columns[index].FieldName);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            // Left open to hold every row written until SetDefaultColumns closes it, together with
            // the outer element opened above.
            xmlWriter.WriteStartElement(StringTable.GetString(18105));
        }

        void IViewDesigner.WriteGroupHeader(string text, int span)
        {
            xmlWriter.WriteStartElement(StringTable.GetString(56));
            xmlWriter.WriteStartElement(StringTable.GetString(37));
            // span is written as text into an attribute of the single cell, for example "3" for
            // three data columns.
            xmlWriter.WriteAttributeString(StringTable.GetString(18083), span.ToString());
            xmlWriter.WriteStartElement(StringTable.GetString(18074));
            xmlWriter.WriteString(text);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        void IViewDesigner.SetColumnFilters(IReadOnlyList<ViewColumn> columns, IReadOnlyList<string> values)
        {
            xmlWriter.WriteStartElement(StringTable.GetString(56));
            for (int index = 0; index < columns.Count; index++)
            {
                ViewColumn column = columns[index];
                string value = values[index];
                xmlWriter.WriteStartElement(StringTable.GetString(37));
                // Cells of fields that fill the remaining space get an extra attribute and one
                // inner element per line of the value, split on '\n'. Example: "a\nb" produces two
                // elements with the same column index, and a '\r' before a break stays in the line
                // text.
                if (column.Field.FieldDefinition.FieldFillsRemainingSpace)
                {
                    xmlWriter.WriteAttributeString(StringTable.GetString(109), StringTable.GetString(18091));
                        foreach (string line in value.Split('\n'))
                        {
                            xmlWriter.WriteStartElement(StringTable.GetString(18097));
                            xmlWriter.WriteAttributeString(StringTable.GetString(109), StringTable.GetString(18109) + index.ToString());
                            xmlWriter.WriteString(line);
                            xmlWriter.WriteEndElement();
                        }
                }
                else
                {
                    // Other cells hold the value as a single escaped text node.
                    xmlWriter.WriteStartElement(StringTable.GetString(18097));
                    xmlWriter.WriteAttributeString(StringTable.GetString(109), StringTable.GetString(18109) + index.ToString());
                    xmlWriter.WriteString(value);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// ShowColumns writes a group subtotal row and SetGroupBy writes the grand total row. Both
        /// share WriteTotalsRow and differ only in the style value.
        /// </summary>
        void IViewDesigner.ShowColumns(IReadOnlyList<string> totals)
        {
            WriteTotalsRow(totals, StringTable.GetString(18262));
        }

        void IViewDesigner.SetGroupBy(IReadOnlyList<string> totals)
        {
            WriteTotalsRow(totals, StringTable.GetString(18258));
        }

        /// <summary>
        /// Writes one cell per total with the given style, and inside it an element tagged with the
        /// column index.
        /// </summary>
        private void WriteTotalsRow(IReadOnlyList<string> totals, string style)
        {
            xmlWriter.WriteStartElement(StringTable.GetString(56));
            for (int index = 0; index < totals.Count; index++)
            {
                string total = totals[index];
                xmlWriter.WriteStartElement(StringTable.GetString(37));
                xmlWriter.WriteAttributeString(StringTable.GetString(109), style);
                xmlWriter.WriteStartElement(StringTable.GetString(18097));
                xmlWriter.WriteAttributeString(StringTable.GetString(109), StringTable.GetString(18109) + index.ToString());
                if (total == "")
                {
                    // An empty total is written with WriteRaw, so the table entry is emitted
                    // unescaped; non-empty totals are escaped by WriteString.
                    xmlWriter.WriteRaw(StringTable.GetString(18268));
                }
                else
                {
                    xmlWriter.WriteString(total);
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
        }

        void IViewDesigner.SetPageSize(string text, int span)
        {
            // Writes a single-cell row spanning span columns, with an extra attribute, holding the
            // escaped text.
            xmlWriter.WriteStartElement(StringTable.GetString(56));
            xmlWriter.WriteStartElement(StringTable.GetString(37));
            xmlWriter.WriteAttributeString(StringTable.GetString(18083), span.ToString());
            xmlWriter.WriteAttributeString(StringTable.GetString(1569), StringTable.GetString(18245));
            xmlWriter.WriteString(text);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        void IViewDesigner.SetDefaultColumns(IReadOnlyList<ViewColumn> columns)
        {
            // Closes the row container left open by ReorderColumns, then the outer element opened
            // there.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        void IViewDesigner.SetTitle(string text)
        {
            xmlWriter.WriteStartElement(StringTable.GetString(111));
            xmlWriter.WriteAttributeString(StringTable.GetString(109), StringTable.GetString(18079));
            xmlWriter.WriteString(text);
            xmlWriter.WriteEndElement();
        }

        void IViewDesigner.Refresh()
        {
            // Closes the element opened at the end of BeginReport, then the root, and ends the
            // document. Any earlier unbalanced call would shift which elements these calls close.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
        }

        private string GetAlignmentMarkup(ViewColumn column)
        {
            // Right and Center have their own entries, and every other alignment value gets the
            // default entry.
            switch (column.Field.FieldTextAlignment)
            {
                case TextAlignment.Right:
                    return StringTable.GetString(18303);
                case TextAlignment.Center:
                    return StringTable.GetString(18297);
                default:
                    return StringTable.GetString(18274);
            }
        }
    }
}
