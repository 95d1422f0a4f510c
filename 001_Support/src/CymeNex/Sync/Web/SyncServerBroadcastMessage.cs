using System;
using System.Xml.Linq;

namespace CymeNex.Sync.Web
{
    /// <summary>
    /// A sync server's UDP beacon as the client keeps it: the server's XML element (the port it
    /// serves and its database name, see App.Catalog.BroadcastMessage) with the sender's address
    /// added by the receiver.
    /// </summary>
    public class SyncServerBroadcastMessage
    {
        private XElement message;

        /// <summary>
        /// Reads a beacon kept by the receiver.
        /// </summary>
        public SyncServerBroadcastMessage(string xml)
        {
            message = XElement.Parse(xml);
        }

        /// <summary>
        /// Takes the beacon text as received and adds the address it came from.
        /// </summary>
        public SyncServerBroadcastMessage(string text, System.Net.IPAddress sender)
        {
            message = XElement.Parse(text);
            message.SetAttributeValue(nameof(IPAddress), sender.ToString());
        }

        public int PortNumber
        {
            get { return (int)message.Attribute(nameof(PortNumber)); }
        }

        public string IPAddress
        {
            get { return (string)message.Attribute(nameof(IPAddress)); }
        }

        /// <summary>
        /// The beacon with the sender's address, as one line of XML.
        /// </summary>
        public string Content
        {
            get { return message.ToString(SaveOptions.DisableFormatting); }
        }
    }
}
