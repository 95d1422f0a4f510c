/*
 * Loads an AppOptions object from its XML options file with a forward-only XmlReader. The expected
 * shape is one root element with title and prompt-on-save attributes, containing grid, ports,
 * display and paths elements. Only grid has children: one colour element per named colour. Names
 * are taken from OptionsWriter2's static fields, so the layout read matches the layout written.
 * Absent attributes leave the object's current values, normally the constructor defaults. An
 * unknown element, a colour without a name or an unrecognised colour name throws.
 */
using System;
using System.Xml;
using System.IO;


namespace App.Catalog
{
    class OptionsReader2 : XmlSerializerBase
    {
        StreamReader OptionsFile;
        AppOptions Options;
        public OptionsReader2(StreamReader FileToLoad, AppOptions OptionsToLoad)
        {
            OptionsFile = FileToLoad;
            Options = OptionsToLoad;
        }

        public void Read()
        {
            using (XmlReader reader = XmlReader.Create(OptionsFile))
            {
                // Only element nodes matter here, and anything other than the root throws. After
                // LoadRootElement returns on the root's end tag, the loop runs on to the end of
                // the document.
                while (reader.Read())
                {
                    // Only detect start elements.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Root
                        if (reader.Name == OptionsWriter2.RootElement)
                        {
                            LoadRootElement(reader);
                        }
                        else
                        {
                            throw new ApplicationException("Unknown element: " + reader.Name + ", was expecting: " + OptionsWriter2.RootElement);
                        }
                    }
                }
            }
        }


        private void LoadRootElement(XmlReader reader)
        {
            if (AttributeExists(reader, OptionsWriter2.NameAttribute))
            {
                Options.Title = GetAttributeValueString(reader, OptionsWriter2.NameAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.PromptOnSaveAttribute))
            {
                Options.PromptOnSave = GetAttributeValueBool(reader, OptionsWriter2.PromptOnSaveAttribute);
            }

            // Checked after the attributes are read, so a self-closed root still sets title and
            // prompt-on-save; such a root has no end tag for the loop below to find.
            if (reader.IsEmptyElement)
            {
                // Nothing to read, early exit
                return;
            }

            // Reads until the root's closing tag, dispatching each child element by name. The
            // ports, display and paths handlers read attributes only, so any element nested inside
            // them is seen here and rejected.
            while ((reader.NodeType != XmlNodeType.EndElement) || (reader.Name != OptionsWriter2.RootElement))
            {
                reader.Read();
                // Only detect start elements.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == OptionsWriter2.GridElement)
                    {
                        LoadGridElement(reader);
                    }
                    else if (reader.Name == OptionsWriter2.PortsElement)
                    {
                        LoadPortsElement(reader);
                    }
                    else if (reader.Name == OptionsWriter2.DisplayElement)
                    {
                        LoadDisplayElement(reader);
                    }
                    else if (reader.Name == OptionsWriter2.PathsElement)
                    {
                        LoadPathsElement(reader);
                    }
                    else
                    {
                        throw new ApplicationException("Unknown element: " + reader.Name + ", was expecting: " + OptionsWriter2.GridElement);
                    }
                }
            }
        }


        private void LoadGridElement(XmlReader reader)
        {
            if (AttributeExists(reader, OptionsWriter2.RowHeightAttribute))
            {
                Options.RowHeight = GetAttributeValueUInt(reader, OptionsWriter2.RowHeightAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.GridSpacingAttribute))
            {
                Options.GridSpacing = GetAttributeValueUInt(reader, OptionsWriter2.GridSpacingAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.BorderWidthAttribute))
            {
                Options.BorderWidth = GetAttributeValueUInt(reader, OptionsWriter2.BorderWidthAttribute);
            }

            // A self-closed grid element still supplies its three sizes, but it has no colour
            // children and no end tag.
            if (reader.IsEmptyElement)
            {
                // Nothing to read, early exit
                return;
            }

            // Stops at the grid's end tag, so colour elements are accepted only inside grid; each
            // colour's own end tag has a different name and is passed over.
            while ((reader.NodeType != XmlNodeType.EndElement) || (reader.Name != OptionsWriter2.GridElement))
            {
                reader.Read();
                // Only detect start elements.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == OptionsWriter2.ColourElement)
                    {
                        LoadColourElement(reader);
                    }
                    else
                    {
                        throw new ApplicationException("Unknown element: " + reader.Name + ", was expecting: " + OptionsWriter2.ColourElement);
                    }
                }
            }
        }


        private void LoadColourElement(XmlReader reader)
        {
            string ColourName;
            float? Red = null;
            float? Green = null;
            float? Blue = null;

            // The name is mandatory, and it must match a ColourId member or SetColourByName
            // throws.
            if (AttributeExists(reader, OptionsWriter2.ColourNameAttribute))
            {
                ColourName = GetAttributeValueString(reader, OptionsWriter2.ColourNameAttribute);
            }
            else
            {
                throw new ApplicationException(OptionsWriter2.ColourNameAttribute + " doesn't exist in element: " + OptionsWriter2.ColourElement + ResourceStrings.GetString(117294));
            }

            if (AttributeExists(reader, OptionsWriter2.RedAttribute))
            {
                Red = GetAttributeValueFloat(reader, OptionsWriter2.RedAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.GreenAttribute))
            {
                Green = GetAttributeValueFloat(reader, OptionsWriter2.GreenAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.BlueAttribute))
            {
                Blue = GetAttributeValueFloat(reader, OptionsWriter2.BlueAttribute);
            }

            // All three components must be present to set a colour; otherwise the entry is set to
            // null. OptionsWriter2 omits all three for a null colour, so a stored null survives a
            // save and reload, and an element carrying only red and green also loads as null.
            if (Red.HasValue && Green.HasValue && Blue.HasValue)
            {
                Options.SetColourByName(ColourName, new RgbColour(Red.Value, Green.Value, Blue.Value));
            }
            else
            {
                Options.SetColourByName(ColourName, null);
            }
        }


        /// <summary>
        /// The ports element carries both port numbers and the auto-save flag; each attribute is
        /// optional.
        /// </summary>
        private void LoadPortsElement(XmlReader reader)
        {
            if (AttributeExists(reader, OptionsWriter2.PrimaryPortAttribute))
            {
                Options.PrimaryPort = GetAttributeValueInt(reader, OptionsWriter2.PrimaryPortAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.SecondaryPortAttribute))
            {
                Options.SecondaryPort = GetAttributeValueInt(reader, OptionsWriter2.SecondaryPortAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.AutoSaveAttribute))
            {
                Options.AutoSave = GetAttributeValueBool(reader, OptionsWriter2.AutoSaveAttribute);
            }
        }


        /// <summary>
        /// The display element carries BackupPort along with the four display flags, matching where
        /// OptionsWriter2 writes them.
        /// </summary>
        private void LoadDisplayElement(XmlReader reader)
        {
            if (AttributeExists(reader, OptionsWriter2.BackupPortAttribute))
            {
                Options.BackupPort = GetAttributeValueInt(reader, OptionsWriter2.BackupPortAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.ConfirmDeleteAttribute))
            {
                Options.ConfirmDelete = GetAttributeValueBool(reader, OptionsWriter2.ConfirmDeleteAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.WrapTextAttribute))
            {
                Options.WrapText = GetAttributeValueBool(reader, OptionsWriter2.WrapTextAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.ShowRowNumbersAttribute))
            {
                Options.ShowRowNumbers = GetAttributeValueBool(reader, OptionsWriter2.ShowRowNumbersAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.ZebraStripesAttribute))
            {
                Options.ZebraStripes = GetAttributeValueBool(reader, OptionsWriter2.ZebraStripesAttribute);
            }
        }


        /// <summary>
        /// The paths element carries ShowGridLines as well as LastDirectory, mirroring
        /// OptionsWriter2.
        /// </summary>
        private void LoadPathsElement(XmlReader reader)
        {
            if (AttributeExists(reader, OptionsWriter2.ShowGridLinesAttribute))
            {
                Options.ShowGridLines = GetAttributeValueBool(reader, OptionsWriter2.ShowGridLinesAttribute);
            }
            if (AttributeExists(reader, OptionsWriter2.LastDirectoryAttribute))
            {
                Options.LastDirectory = GetAttributeValueString(reader, OptionsWriter2.LastDirectoryAttribute);
            }
        }
    }
}
