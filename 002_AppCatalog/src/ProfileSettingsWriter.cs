/*
 * Writes a ProfileSettings object as an indented XML document with one root element carrying five
 * attributes. ProfileSettingsReader reads the same static name fields, so changing a name changes
 * both writing and reading.
 */
using System.Xml;

namespace App.Catalog
{
    class ProfileSettingsWriter : XmlSerializerBase
    {
        private ProfileSettings settings;

        public ProfileSettingsWriter(ProfileSettings settings)
        {
            this.settings = settings;
        }

        public void WriteSettings(System.IO.TextWriter writer)
        {
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Indent = true;

            using (XmlWriter xw = XmlWriter.Create(writer, xws))
            {
                xw.WriteStartDocument();

                xw.WriteStartElement(RootElementName);
                // LastSaved, SelectedId and IsEnabled are turned into text by rs, rm and rq. Title
                // and Note are written directly.
                xw.WriteAttributeString(LastSavedAttributeName, XmlSerializerBase.rs(settings.LastSaved));
                xw.WriteAttributeString(TitleAttributeName, settings.Title);
                xw.WriteAttributeString(NoteAttributeName, settings.Note);
                xw.WriteAttributeString(SelectedIdAttributeName, XmlSerializerBase.rm(settings.SelectedId));
                xw.WriteAttributeString(IsEnabledAttributeName, XmlSerializerBase.rq(settings.IsEnabled));
                xw.WriteEndElement();

                xw.WriteEndDocument();
                xw.Flush();

                xw.Close();
            }
        }

        /// <summary>
        /// Filled from ResourceStrings when the type is first used. The reader compares element and
        /// attribute names against these same values.
        /// </summary>
        public static string RootElementName = ResourceStrings.dgw(117385);
        public static string LastSavedAttributeName = ResourceStrings.dgw(117400);
        public static string TitleAttributeName = ResourceStrings.dgw(117422);
        public static string NoteAttributeName = ResourceStrings.dgw(117426);
        public static string SelectedIdAttributeName = ResourceStrings.dgw(117444);
        public static string IsEnabledAttributeName = ResourceStrings.dgw(117463);
    }
}
