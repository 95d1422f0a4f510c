/*
 * Fills a MobileOptions object from its XML file by walking the document with an XmlReader. It
 * expects one root element, whose enabled attribute is read, containing details elements whose
 * attributes set the port and the four flags. Element and attribute names come from
 * MobileOptionsWriter's static fields, so reader and writer agree on the layout. An absent
 * attribute leaves the current value alone, and any unexpected element throws an
 * ApplicationException.
 */
using System;
using System.Xml;
using System.IO;


namespace App.Catalog
{
    class MobileOptionsReader : XmlSerializerBase
    {
        StreamReader OptionsFile;
        MobileOptions Options;
        public MobileOptionsReader(StreamReader FileToLoad, MobileOptions OptionsToLoad)
        {
            OptionsFile = FileToLoad;
            Options = OptionsToLoad;
        }

        public void Read()
        {
            using (XmlReader reader = XmlReader.Create(OptionsFile))
            {
                // Only element nodes are examined; the declaration, whitespace and end tags are
                // skipped. LoadRootElement returns positioned on the root's end tag, so this loop
                // then finishes the document.
                while (reader.Read())
                {
                    // Only detect start elements.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Root
                        if (reader.Name == MobileOptionsWriter.RootElement)
                        {
                            LoadRootElement(reader);
                        }
                        else
                        {
                            throw new ApplicationException("Unknown element: " + reader.Name + ", was expecting: " + MobileOptionsWriter.RootElement);
                        }
                    }
                }
            }
        }


        private void LoadRootElement(XmlReader reader)
        {
            // Recorded before the attributes are read; a self-closed root has no end tag, so the
            // loop below is skipped for it.
            bool isEmptyRoot = reader.IsEmptyElement;
            if (AttributeExists(reader, MobileOptionsWriter.EnabledAttribute))
            {
                Options.Enabled = GetAttributeValueBool(reader, MobileOptionsWriter.EnabledAttribute);
            }
            if (isEmptyRoot)
            {
                return;
            }

            // Reads forward until the root's own end tag. Details elements are handled in place,
            // and because LoadDetailsElement reads only attributes, any element nested inside a
            // details element reaches this loop and throws.
            while ((reader.NodeType != XmlNodeType.EndElement) || (reader.Name != MobileOptionsWriter.RootElement))
            {
                reader.Read();
                // Only detect start elements.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == MobileOptionsWriter.DetailsElement)
                    {
                        LoadDetailsElement(reader);
                    }
                    else
                    {
                        throw new ApplicationException("Unknown element: " + reader.Name + ", was expecting: " + MobileOptionsWriter.DetailsElement + ResourceStrings.GetString(117300));
                    }
                }
            }
        }


        private void LoadDetailsElement(XmlReader reader)
        {
            // Each attribute is optional; a missing one keeps the value already on the object, so
            // a file without the port attribute leaves a fresh object at 49050.
            if (AttributeExists(reader, MobileOptionsWriter.PortAttribute))
            {
                Options.Port = GetAttributeValueInt(reader, MobileOptionsWriter.PortAttribute);
            }
            if (AttributeExists(reader, MobileOptionsWriter.ShowHintsAttribute))
            {
                Options.ShowHints = GetAttributeValueBool(reader, MobileOptionsWriter.ShowHintsAttribute);
            }
            if (AttributeExists(reader, MobileOptionsWriter.ShowTooltipsAttribute))
            {
                Options.ShowTooltips = GetAttributeValueBool(reader, MobileOptionsWriter.ShowTooltipsAttribute);
            }
            if (AttributeExists(reader, MobileOptionsWriter.AutoConnectAttribute))
            {
                Options.AutoConnect = GetAttributeValueBool(reader, MobileOptionsWriter.AutoConnectAttribute);
            }
            if (AttributeExists(reader, MobileOptionsWriter.CompressDataAttribute))
            {
                Options.CompressData = GetAttributeValueBool(reader, MobileOptionsWriter.CompressDataAttribute);
            }
        }
    }
}
