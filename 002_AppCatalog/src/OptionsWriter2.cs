/*
 * Serialises an AppOptions object to an indented XML document in the layout OptionsReader2
 * expects. The root carries the title and prompt-on-save. A grid element carries the three sizes
 * and contains one colour element per ColourId. Ports, display and paths elements follow with
 * their attributes. The public static fields hold the element and attribute names; they are
 * fetched from ResourceStrings when the class is first used and are also read by OptionsReader2,
 * so changing one changes both sides.
 */
using System;
using System.Xml;
using System.IO;


namespace App.Catalog
{
    class OptionsWriter2 : XmlSerializerBase
    {
        public static string RootElement = ResourceStrings.GetString(126940);
        public static string GridElement = ResourceStrings.GetString(126948);
        public static string ColourElement = ResourceStrings.GetString(126953);
        public static string PortsElement = ResourceStrings.GetString(126962);
        public static string DisplayElement = ResourceStrings.GetString(126002);
        public static string PathsElement = ResourceStrings.GetString(126727);
        public static string NameAttribute = ResourceStrings.GetString(116346);
        public static string PromptOnSaveAttribute = ResourceStrings.GetString(126017);
        public static string RowHeightAttribute = ResourceStrings.GetString(126728);
        public static string GridSpacingAttribute = ResourceStrings.GetString(126745);
        public static string BorderWidthAttribute = ResourceStrings.GetString(126771);
        /// <summary>
        /// Uses the same resource id as NameAttribute; the two never meet on one element, because
        /// one is written on the root and the other only on colour elements.
        /// </summary>
        public static string ColourNameAttribute = ResourceStrings.GetString(116346);
        public static string RedAttribute = ResourceStrings.GetString(126799);
        public static string GreenAttribute = ResourceStrings.GetString(126795);
        public static string BlueAttribute = ResourceStrings.GetString(126805);
        public static string PrimaryPortAttribute = ResourceStrings.GetString(126800);
        public static string SecondaryPortAttribute = ResourceStrings.GetString(126828);
        public static string AutoSaveAttribute = ResourceStrings.GetString(126833);
        public static string BackupPortAttribute = ResourceStrings.GetString(126055);
        public static string ConfirmDeleteAttribute = ResourceStrings.GetString(126067);
        public static string WrapTextAttribute = ResourceStrings.GetString(126867);
        public static string ShowRowNumbersAttribute = ResourceStrings.GetString(126902);
        public static string ZebraStripesAttribute = ResourceStrings.GetString(126913);
        public static string ShowGridLinesAttribute = ResourceStrings.GetString(126604);
        public static string LastDirectoryAttribute = ResourceStrings.GetString(126620);

        AppOptions Options;
        public OptionsWriter2(AppOptions OptionsToSave)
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
                // Title is written as it is; on load, the reader assigns it back only when the
                // attribute exists, which it always does in files written here.
                w.WriteAttributeString(NameAttribute, Options.Title);
                w.WriteAttributeString(PromptOnSaveAttribute, BoolToString(Options.PromptOnSave));

                w.WriteStartElement(GridElement);
                w.WriteAttributeString(RowHeightAttribute, UIntToString(Options.RowHeight));
                w.WriteAttributeString(GridSpacingAttribute, UIntToString(Options.GridSpacing));
                w.WriteAttributeString(BorderWidthAttribute, UIntToString(Options.BorderWidth));
                // Enum.GetValues returns the members sorted by value, which here is declaration
                // order. The nine colour elements are therefore always written from
                // HorizontalGridline to SelectedCellBorder, including any whose colour is null.
                foreach (AppOptions.ColourId Id in Enum.GetValues(typeof(AppOptions.ColourId)))
                {
                    SaveColour(w, Id, Options.GetColour(Id));
                }
                w.WriteEndElement();

                w.WriteStartElement(PortsElement);
                w.WriteAttributeString(PrimaryPortAttribute, IntToString(Options.PrimaryPort));
                w.WriteAttributeString(SecondaryPortAttribute, IntToString(Options.SecondaryPort));
                w.WriteAttributeString(AutoSaveAttribute, BoolToString(Options.AutoSave));
                w.WriteEndElement();

                w.WriteStartElement(DisplayElement);
                // BackupPort is written in the display element, not in ports, and the reader looks
                // for it there.
                w.WriteAttributeString(BackupPortAttribute, IntToString(Options.BackupPort));
                w.WriteAttributeString(ConfirmDeleteAttribute, BoolToString(Options.ConfirmDelete));
                w.WriteAttributeString(WrapTextAttribute, BoolToString(Options.WrapText));
                w.WriteAttributeString(ShowRowNumbersAttribute, BoolToString(Options.ShowRowNumbers));
                w.WriteAttributeString(ZebraStripesAttribute, BoolToString(Options.ZebraStripes));
                w.WriteEndElement();

                w.WriteStartElement(PathsElement);
                // ShowGridLines goes in the paths element alongside LastDirectory, which is where
                // the reader expects it.
                w.WriteAttributeString(ShowGridLinesAttribute, BoolToString(Options.ShowGridLines));
                w.WriteAttributeString(LastDirectoryAttribute, Options.LastDirectory);
                w.WriteEndElement();

                w.WriteEndElement();
                w.WriteEndDocument();
                // Flush pushes everything into the StreamWriter; under default settings, closing
                // the XmlWriter leaves that StreamWriter open, and AppOptions.Save disposes it.
                w.Flush();
                w.Close();
            }
        }

        // Helper for saving a single colour
        private void SaveColour(XmlWriter w, AppOptions.ColourId Id, RgbColour Colour)
        {
            // The name written is the enum member's name, for example "Text", which
            // SetColourByName parses back on load.
            w.WriteStartElement(ColourElement);
            w.WriteAttributeString(ColourNameAttribute, Enum.GetName(typeof(AppOptions.ColourId), Id));
            // A null colour is written as a name-only element, and OptionsReader2 turns the
            // missing components back into null.
            if (Colour != null)
            {
                w.WriteAttributeString(RedAttribute, FloatToString(Colour.Red));
                w.WriteAttributeString(GreenAttribute, FloatToString(Colour.Green));
                w.WriteAttributeString(BlueAttribute, FloatToString(Colour.Blue));
            }
            w.WriteEndElement();
        }
    }
}
