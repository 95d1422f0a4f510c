/*
 * Reads the recent-files XML back into a RecentFiles object with a forward-only XmlReader. The
 * expected shape is a root element containing files elements, each holding file elements whose
 * path attribute is required; the names come from RecentFilesWriter's static fields. Each path is
 * passed to AddLoaded in document order, which is the newest-first order the writer uses. Any
 * unexpected element or missing path throws an ApplicationException.
 */
using System;
using System.Xml;
using System.IO;


namespace App.Catalog
{
    class RecentFilesReader : XmlSerializerBase
    {
        StreamReader ItemsFile;
        RecentFiles Items;
        public RecentFilesReader(StreamReader FileToLoad, RecentFiles ItemsToLoad)
        {
            ItemsFile = FileToLoad;
            Items = ItemsToLoad;
        }

        public void Read()
        {

            using (XmlReader reader = XmlReader.Create(ItemsFile))
            {
                // Anything other than the root element at the top level throws. Once
                // LoadRootElement stops on the root's end tag, the loop drains the rest of the
                // document.
                while (reader.Read())
                {
                    // Only detect start elements.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Root
                        if (reader.Name == RecentFilesWriter.RootElement)
                        {
                            LoadRootElement(reader);
                        }
                        else
                        {
                            throw new ApplicationException("Unknown element: " + reader.Name + ", was expecting: " + RecentFilesWriter.RootElement);
                        }
                    }
                }
            }
        }


        private void LoadRootElement(XmlReader reader)
        {
            // A self-closed root element has no end tag, so the loop below would never find one.
            if (reader.IsEmptyElement)
            {
                // Nothing to read, early exit
                return;
            }

            // Reads until the root's closing tag; several files elements are accepted, and their
            // entries are appended one after another.
            while ((reader.NodeType != XmlNodeType.EndElement) || (reader.Name != RecentFilesWriter.RootElement))
            {
                reader.Read();
                // Only detect start elements.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == RecentFilesWriter.FilesElement)
                    {
                        LoadProjectElement(reader);
                    }
                    else
                    {
                        throw new ApplicationException("Unknown element: " + reader.Name + ", was expecting: " + RecentFilesWriter.FilesElement + ResourceStrings.GetString(117300));
                    }
                }
            }
        }


        private void LoadProjectElement(XmlReader reader)
        {
            // A self-closed files element means an empty list, and it has no end tag for the loop
            // below to wait for.
            if (reader.IsEmptyElement)
            {
                // Nothing to read, early exit
                return;
            }

            // Stops at the files element's end tag; the end tags of the file elements are not
            // element nodes and are passed over.
            while ((reader.NodeType != XmlNodeType.EndElement) || (reader.Name != RecentFilesWriter.FilesElement))
            {
                reader.Read();
                // Only detect start elements.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == RecentFilesWriter.FileElement)
                    {
                        // Read in the Item - the location of the project file
                        string Filename;

                        if (AttributeExists(reader, RecentFilesWriter.PathAttribute))
                        {
                            Filename = GetAttributeValueString(reader, RecentFilesWriter.PathAttribute);
                        }
                        else
                        {
                            throw new ApplicationException(RecentFilesWriter.PathAttribute + " doesn't exist in element: " + RecentFilesWriter.FileElement + ResourceStrings.GetString(117294));
                        }

                        // AddLoaded converts the path to this platform's form and appends it
                        // without removing duplicates or trimming to ten.
                        Items.AddLoaded(Filename);
                    }
                    else
                    {
                        throw new ApplicationException("Unknown element: " + reader.Name + ", was expecting: " + RecentFilesWriter.FileElement);
                    }
                }
            }
        }

    }
}
