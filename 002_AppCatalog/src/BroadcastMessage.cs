using System.Xml.Linq;

namespace App.Catalog
{
    /// <summary>
    /// The beacon that the sync server sends by UDP: an XML element giving the port that it
    /// serves and the name of its database. The receiver adds the sender's address.
    /// </summary>
    internal class BroadcastMessage
    {
        private string messageText;

        public BroadcastMessage(int portNumber, string databaseName)
        {
            messageText = new XElement("SyncServer",
                new XAttribute("PortNumber", portNumber),
                new XAttribute("DatabaseName", databaseName)).ToString(SaveOptions.DisableFormatting);
        }

        public string MessageText
        {
            get { return messageText; }
        }
    }
}
