/*
 * Renders log calls as XHTML elements streamed into one XmlWriter, so the nesting of the page
 * comes only from the order of calls. WriteTitle leaves html and body open, and Flush leaves a
 * table open. ClearLog and CloseLog each end whatever elements are innermost at that moment.
 * Anything written between Flush and ClearLog lands inside the table, so only WriteList rows
 * belong there.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Support
{
    /// <summary>
    /// Writes a help page as XHTML through an XmlWriter: a title opens the page and CloseLog ends it;
    /// Flush opens a table, WriteList writes one row of it and ClearLog closes it.
    /// </summary>
    internal class XmlRowWriter : ILogWriter
    {
        private XmlWriter xmlWriter;

        internal XmlRowWriter(XmlWriter xmlWriter)
        {
            this.xmlWriter = xmlWriter;
        }

        /// <summary>
        /// Indentation and no XML declaration suit an HTML page; the returned XmlWriter wraps the
        /// caller's StreamWriter and must be flushed or disposed before that stream holds the whole
        /// text.
        /// </summary>
        internal static XmlWriter CreateXmlWriter(StreamWriter writer)
        {
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;
            return XmlWriter.Create(writer, settings);
        }

        public void WriteTitle(string message)
        {
            xmlWriter.WriteStartElement("html");
            xmlWriter.WriteStartElement("head");
            xmlWriter.WriteElementString("title", message);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("body");
        }

        public void WriteSubtitle(string message)
        {
            WriteParagraph("subtitle", message);
        }

        public void WriteHeading(int level, string message)
        {
            // The element name is built from level, so 2 gives h2.
            xmlWriter.WriteElementString("h" + level.ToString(), message);
        }

        public void WriteError(string message)
        {
            xmlWriter.WriteElementString("p", message);
        }

        public void WriteDebug(string message)
        {
            WriteParagraph("note", message);
        }

        /// <summary>
        /// The link stands in a paragraph of its own; newWindow opens it in a new window.
        /// </summary>
        public void WriteLink(string url, string text, bool newWindow)
        {
            xmlWriter.WriteStartElement("p");
            xmlWriter.WriteStartElement("a");
            xmlWriter.WriteAttributeString("href", url);
            if (newWindow)
            {
                xmlWriter.WriteAttributeString("target", "_blank");
            }
            // WriteString escapes the text, so markup in it appears as characters, not as
            // elements.
            xmlWriter.WriteString(text);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        public void WriteLines(IEnumerable<string> lines)
        {
            xmlWriter.WriteStartElement("ul");
            foreach (string line in lines)
            {
                xmlWriter.WriteElementString("li", line);
            }
            xmlWriter.WriteEndElement();
        }

        public void Flush()
        {
            // The table stays open, and each WriteList row goes into it until ClearLog.
            xmlWriter.WriteStartElement("table");
        }

        public void WriteList(IEnumerable<string> items)
        {
            xmlWriter.WriteStartElement("tr");
            foreach (string item in items)
            {
                xmlWriter.WriteElementString("td", item);
            }
            xmlWriter.WriteEndElement();
        }

        public void ClearLog()
        {
            // This ends the table only if the table is still the innermost open element.
            xmlWriter.WriteEndElement();
        }

        public void CloseLog()
        {
            // Ends body and then html, the two elements WriteTitle left open; an unclosed table
            // would be ended here in place of body.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        private void WriteParagraph(string style, string message)
        {
            xmlWriter.WriteStartElement("p");
            // The class attribute carries the style, which is "subtitle" or "note" from the
            // callers above.
            xmlWriter.WriteAttributeString("class", style);
            xmlWriter.WriteString(message);
            xmlWriter.WriteEndElement();
        }
    }
}
