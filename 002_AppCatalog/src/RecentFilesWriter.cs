/*
 * Writes a RecentFiles list as indented XML: a root element containing one files element, which
 * holds one file element with a path attribute per entry. Entries are written in list order,
 * newest first, using each entry's OS-independent path so RecentFilesReader can convert it back on
 * load.
 */
using System.Xml;
using System.IO;


namespace App.Catalog
{
    class RecentFilesWriter : XmlSerializerBase
    {
        public static string RootElement = ResourceStrings.GetString(126635);
        public static string FilesElement = ResourceStrings.GetString(126644);
        public static string FileElement = ResourceStrings.GetString(126650);
        public static string PathAttribute = ResourceStrings.GetString(126657);

        RecentFiles Items;
        public RecentFilesWriter(RecentFiles ItemsToSave)
        {
            Items = ItemsToSave;
        }

        public void Write(StreamWriter SW)
        {
            // Save the projects to the file - as XML:
            XmlWriterSettings Settings = new XmlWriterSettings();
            Settings.Indent = true;

            // Open a stream for writing
            using (XmlWriter w = XmlWriter.Create(SW, Settings))
            {
                // _Document
                w.WriteStartDocument();
                w.WriteStartElement(RootElement);
                w.WriteStartElement(FilesElement);


                // Add in the items - latest first
                foreach (RecentFile Item in Items.Files)
                {
                    // NormalizedPath rather than FullPath is saved; AddLoaded converts it back to
                    // the platform form when reading.
                    SaveProject(w, Item.NormalizedPath);
                }
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndDocument();
                // Under default settings, closing the XmlWriter leaves the StreamWriter open;
                // SaveRecentFile disposes it.
                w.Flush();
                w.Close();
            }
        }

        // Helper for saving a single item
        private void SaveProject(XmlWriter w, string FilenameToSave)
        {
            w.WriteStartElement(FileElement);
            w.WriteAttributeString(PathAttribute, FilenameToSave);
            w.WriteEndElement();
        }
    }
}
