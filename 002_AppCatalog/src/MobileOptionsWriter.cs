/*
 * Writes a MobileOptions object as an indented XML document: one root element carrying the enabled
 * flag, with a single details child carrying the port and the four preference flags. The public
 * static name fields are read from ResourceStrings when the class is first used.
 * MobileOptionsReader matches elements and attributes against these same fields.
 */
using System.Xml;
using System.IO;


namespace App.Catalog
{
    class MobileOptionsWriter : XmlSerializerBase
    {
        public static string RootElement = ResourceStrings.GetString(125984);
        public static string DetailsElement = ResourceStrings.GetString(126002);
        public static string EnabledAttribute = ResourceStrings.GetString(126017);
        public static string PortAttribute = ResourceStrings.GetString(126055);
        public static string ShowHintsAttribute = ResourceStrings.GetString(126067);
        public static string ShowTooltipsAttribute = ResourceStrings.GetString(126867);
        public static string AutoConnectAttribute = ResourceStrings.GetString(126902);
        public static string CompressDataAttribute = ResourceStrings.GetString(126913);

        MobileOptions Options;
        public MobileOptionsWriter(MobileOptions OptionsToSave)
        {
            Options = OptionsToSave;
        }

        public void Write(StreamWriter SW)
        {
            // Save the options to the file - as XML:
            XmlWriterSettings Settings = new XmlWriterSettings();
            Settings.Indent = true;

            // Open a stream for writing
            using (XmlWriter w = XmlWriter.Create(SW, Settings))
            {
                w.WriteStartDocument();
                w.WriteStartElement(RootElement);
                w.WriteAttributeString(EnabledAttribute, BoolToString(Options.Enabled));
                w.WriteStartElement(DetailsElement);
                w.WriteAttributeString(PortAttribute, IntToString(Options.Port));
                w.WriteAttributeString(ShowHintsAttribute, BoolToString(Options.ShowHints));
                w.WriteAttributeString(ShowTooltipsAttribute, BoolToString(Options.ShowTooltips));
                w.WriteAttributeString(AutoConnectAttribute, BoolToString(Options.AutoConnect));
                w.WriteAttributeString(CompressDataAttribute, BoolToString(Options.CompressData));
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndDocument();
                // Flush pushes the XML into the StreamWriter; under default settings, closing the
                // XmlWriter does not close that StreamWriter, which the caller's using block
                // disposes.
                w.Flush();
                w.Close();
            }
        }
    }
}
