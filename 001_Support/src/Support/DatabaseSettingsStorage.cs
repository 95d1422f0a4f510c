/*
 * Serialises DatabaseSettings to and from a single XML element whose attributes carry the
 * settings. The reader walks the document, accepts only that root element and copies each
 * attribute that is present into the settings object. The writer emits every attribute on every
 * save. Both sides take the element and attribute names from the writer's static fields, so
 * changing a name there changes the file format and what the reader accepts.
 */
using System;
using System.IO;
using System.Xml;
using CymeNex.DatabasePersistence;

namespace Support
{
    internal class DatabaseSettingsReader : Support.XmlAttributeParser
    {
        private TextReader input;
        private CymeNex.DatabasePersistence.DatabaseSettings settings;

        public DatabaseSettingsReader(System.IO.TextReader input, CymeNex.DatabasePersistence.DatabaseSettings settings)
        {
            this.input = input;
            this.settings = settings;
        }

        public void Read()
        {
            // With default settings, disposing the XmlReader leaves the caller's TextReader open;
            // DatabaseSettings closes that reader itself.
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(this.input))
            {
                while(reader.Read())
                {
                    // Only element nodes are checked, so the XML declaration, whitespace and end
                    // tags pass through untouched.
                    if(reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if(reader.Name == Support.DatabaseSettingsWriter.RootElement)
                        {
                            this.ReadRoot(reader);
                        }
                        else
                        {
                            // Any element with a different name stops the read with an
                            // ApplicationException naming the unexpected element and the expected
                            // root. The DatabaseSettings constructor then wraps it again.
                            throw new System.ApplicationException(Support.StringTable.GetString(86710) + reader.Name + Support.StringTable.GetString(86689) + Support.DatabaseSettingsWriter.RootElement);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each attribute is optional, and an absent one leaves the current value in place. For
        /// example, a file lacking the orientation attribute loads with HandleImageOrientation
        /// false.
        /// </summary>
        private void ReadRoot(System.Xml.XmlReader reader)
        {
            if(XmlAttributeParser.HasAttribute(reader, Support.DatabaseSettingsWriter.LastSavedAttribute))
            {
                // This goes through the internal setter, so it does not trigger a save.
                this.settings.LastDateTimeSaved = XmlAttributeParser.ReadUtcDateAttribute(reader, Support.DatabaseSettingsWriter.LastSavedAttribute);
            }
            if(XmlAttributeParser.HasAttribute(reader, Support.DatabaseSettingsWriter.DescriptionAttribute))
            {
                // These public setters each call DatabaseSettings.Save, which writes nothing while
                // the settings object is still inside its constructor.
                this.settings.Description = this.ReadAttribute(reader, Support.DatabaseSettingsWriter.DescriptionAttribute);
            }
            if(XmlAttributeParser.HasAttribute(reader, Support.DatabaseSettingsWriter.DatabaseGuideAttribute))
            {
                this.settings.DatabaseGuide = this.ReadAttribute(reader, Support.DatabaseSettingsWriter.DatabaseGuideAttribute);
            }
            if(XmlAttributeParser.HasAttribute(reader, Support.DatabaseSettingsWriter.DefaultTabIdAttribute))
            {
                this.settings.DefaultTabId = this.ReadGuidAttribute(reader, Support.DatabaseSettingsWriter.DefaultTabIdAttribute);
            }
            if(XmlAttributeParser.HasAttribute(reader, Support.DatabaseSettingsWriter.HandleImageOrientationAttribute))
            {
                this.settings.HandleImageOrientation = this.ReadBoolAttribute(reader, Support.DatabaseSettingsWriter.HandleImageOrientationAttribute);
            }
        }
    }
    internal class DatabaseSettingsWriter : XmlAttributeParser
    {
        private CymeNex.DatabasePersistence.DatabaseSettings settings;

        /// <summary>
        /// These public static names are shared by the reader and the writer. They are resolved
        /// from the string table once, when the class is first used.
        /// </summary>
        public static string RootElement = Support.StringTable.GetString(86867);
        public static string LastSavedAttribute = Support.StringTable.GetString(86850);
        public static string DescriptionAttribute = Support.StringTable.GetString(86856);
        public static string DatabaseGuideAttribute = Support.StringTable.GetString(86908);
        public static string DefaultTabIdAttribute = Support.StringTable.GetString(86894);
        public static string HandleImageOrientationAttribute = Support.StringTable.GetString(86801);

        public DatabaseSettingsWriter(CymeNex.DatabasePersistence.DatabaseSettings settings)
        {
            this.settings = settings;
        }

        public void Write(System.IO.TextWriter output)
        {
            System.Xml.XmlWriterSettings writerSettings = new System.Xml.XmlWriterSettings();
            writerSettings.Indent = true;
            // Output is indented. The XmlWriter writes into the TextWriter supplied by
            // DatabaseSettings.Save, which closes that writer afterwards.
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(output, writerSettings))
            {
                writer.WriteStartDocument();

                writer.WriteStartElement(Support.DatabaseSettingsWriter.RootElement);

                // All five attributes are written unconditionally, Guid.Empty for an unset default
                // tab included, so a saved file carries every setting back through ReadRoot.
                writer.WriteAttributeString(Support.DatabaseSettingsWriter.LastSavedAttribute, this.FormatUtcDate(this.settings.LastDateTimeSaved));
                writer.WriteAttributeString(Support.DatabaseSettingsWriter.DescriptionAttribute, this.settings.Description);
                writer.WriteAttributeString(Support.DatabaseSettingsWriter.DatabaseGuideAttribute, this.settings.DatabaseGuide);
                writer.WriteAttributeString(Support.DatabaseSettingsWriter.DefaultTabIdAttribute, this.FormatGuid(this.settings.DefaultTabId));
                writer.WriteAttributeString(Support.DatabaseSettingsWriter.HandleImageOrientationAttribute, this.FormatBool(this.settings.HandleImageOrientation));

                writer.WriteEndElement();

                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
            }
        }
    }
}
