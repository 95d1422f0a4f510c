/*
 * Turns a list of messages into one XML element and posts it as form fields to a message service
 * address. SendMessageBatch builds the text, and then PostMessages adds the fields and sends them
 * through FormPoster.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;
using System.Xml;

namespace Support
{
    /// <summary>
    /// Posts a batch of application messages to the message service.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class AppMessageSender
    {
        public void SendMessageBatch(string source, string title, string address, IList<string> messages) {
            StringBuilder content = new StringBuilder();
            XmlWriter writer = CreateFragmentWriter(content);
            writer.WriteStartElement(StringTable.GetString(3240));
            // Each message is written as escaped text followed by a separator string, so all
            // messages end up inside one element; an empty list yields an empty element.
            foreach (string message in messages) {
                writer.WriteString(message);
                writer.WriteString(StringTable.GetString(16094));
            }
            writer.WriteEndElement();
            // Closing flushes the writer, so the StringBuilder holds the full fragment before
            // ToString is called.
            writer.Close();

            PostMessages(source, title, address, content.ToString());
        }

        private void PostMessages(string source, string title, string address, string content) {
            try {
                FormPoster poster = new FormPoster();
                poster.AddField(StringTable.GetString(3423), StringTable.GetString(3423));
                poster.AddField(StringTable.GetString(3394), address);
                poster.AddField(StringTable.GetString(3404), source);
                poster.AddField(StringTable.GetString(3444), title);
                poster.AddField(StringTable.GetString(3452), AppContext.Instance.SystemInfo.OperatingSystemDescription);
                poster.AddField(StringTable.GetString(3436), content);
                poster.Post(StringTable.GetString(3344));
            } catch (WebException ex) {
                throw new ReportDisabledException(StringTable.GetString(3374) + ex.Message);
            }
        }

        private XmlWriter CreateFragmentWriter(StringBuilder output) {
            XmlWriterSettings settings = new XmlWriterSettings();
            // Fragment mode without a declaration makes the output just the element itself.
            settings.OmitXmlDeclaration = true;
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            return XmlWriter.Create(output, settings);
        }
    }
}
