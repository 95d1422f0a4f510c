/*
 * Holds the application's user options (a title, a save prompt, grid sizes, nine named colours,
 * three port numbers and several display and path flags) and loads and saves them as an XML
 * options file. Instance creates the shared object lazily. It fills in built-in defaults and then
 * lets OptionsReader2 overwrite them from the file, if that file exists. CreateDefault builds a
 * defaults-only object that never touches the file. Save is accepted only on the shared instance
 * and hands it to OptionsWriter2. The *Choices properties build the sizes offered for row height,
 * grid spacing and border width, and each includes the current value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace App.Catalog
{
    class AppOptions : ConfigBase, INamedToggle
    {
        /// <summary>
        /// Passed to AppEnvironment's FileIO for both reading and writing; it is the same text as
        /// FileNames.optionsFileName but is declared separately here.
        /// </summary>
        private const string FILENAME_CONFIG_OPTIONS_LOCAL = "options.kb2cfg";

        /// <summary>
        /// Null until Instance is first read, and null again after ResetInstance.
        /// </summary>
        private static AppOptions _Instance;
        private bool _PromptOnSave;
        private string _Title = "";
        private UInt32 _RowHeight = 10;
        private UInt32 _GridSpacing = 4;
        private UInt32 _BorderWidth = 3;
        /// <summary>
        /// One colour per ColourId; a key may map to null, which GetColour reports the same way as
        /// a missing key.
        /// </summary>
        private Dictionary<ColourId, RgbColour> ColourParams;
        private Int32 _PrimaryPort = 49050;
        private Int32 _SecondaryPort = 49051;
        private bool _AutoSave = true;
        private Int32 _BackupPort = 49050;
        private bool _ConfirmDelete = true;
        private bool _WrapText = true;
        private bool _ShowRowNumbers = true;
        private bool _ZebraStripes = true;
        private bool _ShowGridLines = true;
        private string _LastDirectory = "";

        // Enum for the different colour parameters
        public enum ColourId
        {
            HorizontalGridline,
            VerticalGridLine,
            Text,
            TextDeletedRow,
            RowBackground,
            RowBackgroundAlternate,
            SelectedText,
            SelectedRowBackground,
            SelectedCellBorder
        }

        /// <summary>
        /// If the constructor throws while reading the file, the assignment never happens, so
        /// _Instance stays null and the next access tries the file again.
        /// </summary>
        public static AppOptions Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new AppOptions(true);
                }

                return _Instance;
            }
        }

        /// <summary>
        /// The next Instance access builds a fresh object and reloads the file; references handed
        /// out earlier still point at the old object, which Save will then reject.
        /// </summary>
        internal static void ResetInstance()
        {
            _Instance = null;
        }


        /// <summary>
        /// Returns built-in defaults without reading the file; this object is never the shared
        /// instance, so calling Save on it throws.
        /// </summary>
        public static AppOptions CreateDefault()
        {
            return new AppOptions(false);
        }

        private AppOptions(bool LoadFromFile)
        {
            // Colours are set before the file is read, so a colour named in the file replaces its
            // default and one the file omits keeps it.
            ColourParams = new Dictionary<ColourId, RgbColour>();
            this.Title = "";

            // Initialise colours
            SetColour(ColourId.HorizontalGridline, new RgbColour(0.75f, 0.75f, 0.8f));
            SetColour(ColourId.VerticalGridLine, new RgbColour(0.75f, 0.75f, 0.8f));
            SetColour(ColourId.Text, new RgbColour(0, 0, 0));
            SetColour(ColourId.TextDeletedRow, new RgbColour(0.75f, 0, 0));
            SetColour(ColourId.RowBackground, new RgbColour(1, 1, 1));
            SetColour(ColourId.RowBackgroundAlternate, new RgbColour(0.8f, 0.95f, 0.7f));
            SetColour(ColourId.SelectedText, new RgbColour(0, 0, 0));
            SetColour(ColourId.SelectedRowBackground, new RgbColour(0.4f, 0.7f, 1));
            SetColour(ColourId.SelectedCellBorder, new RgbColour(0.1f, 0.2f, 1));


            // Don't load from file if false
            if (LoadFromFile)
            {
                // A missing file is not an error: the object keeps the defaults set above.
                if (AppEnvironment.Instance.FileIO.FileExists(FILENAME_CONFIG_OPTIONS_LOCAL))
                {
                    try
                    {
                        // Open the file using a stream reader
                        using (StreamReader TheFile = AppEnvironment.Instance.FileIO.OpenTextFileForRead(FILENAME_CONFIG_OPTIONS_LOCAL))
                        {                            
                            OptionsReader2 TheOptionsParser = new OptionsReader2(TheFile, this);
                            TheOptionsParser.Read();
                        }
                    }
                    catch (Exception e)
                    {
                        // Every failure while opening or parsing, including the reader's
                        // unknown-element and unknown-colour-name exceptions, reaches the caller
                        // wrapped here with the original as the inner exception.
                        throw new ApplicationException("There was a problem reading the options file.", e);
                    }

                }
            }
        }

        public void Save()
        {
            // Reading Instance can itself build and load a new shared object when the field is
            // null, for example after ResetInstance, and then this comparison fails and Save
            // throws.
            if (this != AppOptions.Instance)
            {
                throw new ApplicationException("Can't Save() using a non singleton instance of Options! This should not happen..");
            }

            using (StreamWriter TheFile = AppEnvironment.Instance.FileIO.OpenTextFileForWrite(FILENAME_CONFIG_OPTIONS_LOCAL))
            {
                OptionsWriter2 TheSaver = new OptionsWriter2(this);
                TheSaver.Write(TheFile);
            }
        }

        //
        // Properties
        //
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }


        public bool PromptOnSave
        {
            get { return _PromptOnSave; }
            set { _PromptOnSave = value; }
        }





        //
        // COLOURS
        //
        public RgbColour GetColour(ColourId ColourIdToReturn)
        {

            // Missing and null entries both yield null; otherwise a new RgbColour copy is
            // returned, so a caller changing it doesn't alter the stored colour.
            if (!ColourParams.ContainsKey(ColourIdToReturn))
            {
                return null;
            }
            else if (ColourParams[ColourIdToReturn] == null)
            {
                return null;
            }
            else
            {
                return new RgbColour(ColourParams[ColourIdToReturn]);
            }
        }

        /// <summary>
        /// For a key already present, the colour is stored as a copy, or as null. For a new key,
        /// the passed object itself is stored, which is the path every default in the constructor
        /// takes.
        /// </summary>
        public void SetColour(ColourId ColourIdToSet, RgbColour NewColourParam)
        {
            // If the key doesn't exist, then just add it
            if (ColourParams.ContainsKey(ColourIdToSet))
            {
                if (NewColourParam == null)
                {
                    ColourParams[ColourIdToSet] = null;
                }
                else
                {
                    ColourParams[ColourIdToSet] = new RgbColour(NewColourParam);
                }
            }
            else
            {
                ColourParams.Add(ColourIdToSet, NewColourParam);
            }
        }

        public void SetColourByName(string TheColourName, RgbColour NewColourParam)
        {
            ColourId TheColourId;

            // Names are matched case-sensitively against the ColourId members; a string that
            // doesn't parse throws, so a file naming an unknown colour fails to load.
            if (!Enum.TryParse<ColourId>(TheColourName, out TheColourId))
            {
                throw new ApplicationException("Failed to get ColourId from string: " + TheColourName);
            }
            SetColour(TheColourId, NewColourParam);
        }

        //
        // ROW HEIGHT
        //
        public UInt32 RowHeight
        {
            get { return _RowHeight; }
            // No range check is made here, so any value is kept and saved, including 0.
            set { _RowHeight = value; }
        }

        /// <summary>
        /// Builds a new list on each read: 5 to 12 in steps of 1, then 14, 16 and 18, eleven values
        /// in all. A current height outside that set is appended rather than sorted in, so a height
        /// of 13 gives ..., 16, 18, 13.
        /// </summary>
        public IReadOnlyList<UInt32> RowHeightChoices
        {
            get
            {
                List<UInt32> AllowedValues = new List<uint>(); 

                for (uint i = 5; i <= 12; i++)
                {
                    AllowedValues.Add(i);
                }

                for (uint i = 14; i <= 18; i += 2)
                {
                    AllowedValues.Add(i);
                }


                // If the value doesn't already exist in the list, add it..
                if (!AllowedValues.Contains(_RowHeight))
                {
                    AllowedValues.Add(_RowHeight);
                }

                return AllowedValues;
            }
        }


        //
        // GRID SPACING
        //
        public UInt32 GridSpacing
        {
            get { return _GridSpacing; }
            set { _GridSpacing = value; }
        }

        /// <summary>
        /// Offers 0 to 10; a current spacing of, say, 20 is appended as a twelfth entry so the
        /// present value can still be shown.
        /// </summary>
        public IReadOnlyList<UInt32> GridSpacingChoices
        {
            get
            {
                List<UInt32> AllowedValues = new List<uint>();

                for (uint i = 0; i <= 10; i++)
                {
                    AllowedValues.Add(i);
                }


                // If the value doesn't already exist in the list, add it..
                if (!AllowedValues.Contains(_GridSpacing))
                {
                    AllowedValues.Add(_GridSpacing);
                }

                return AllowedValues;
            }
        }



        //
        // BORDER WIDTH
        //
        public UInt32 BorderWidth
        {
            get { return _BorderWidth; }
            set { _BorderWidth = value; }
        }

        /// <summary>
        /// Same scheme as GridSpacingChoices: 0 to 10, plus the current width if it lies outside
        /// that range.
        /// </summary>
        public IReadOnlyList<UInt32> BorderWidthChoices
        {
            get
            {
                List<UInt32> AllowedValues = new List<uint>();

                for (uint i = 0; i <= 10; i++)
                {
                    AllowedValues.Add(i);
                }


                // If the value doesn't already exist in the list, add it..
                if (!AllowedValues.Contains(_BorderWidth))
                {
                    AllowedValues.Add(_BorderWidth);
                }

                return AllowedValues;
            }
        }



        //
        // PORTS
        //
        public Int32 PrimaryPort
        {
            get { return _PrimaryPort; }
            set { _PrimaryPort = value; }
        }


        public Int32 SecondaryPort
        {
            get { return _SecondaryPort; }
            set { _SecondaryPort = value; }
        }


        public bool AutoSave
        {
            get { return _AutoSave; }
            set { _AutoSave = value; }
        }


        //
        // DISPLAY
        //
        public Int32 BackupPort
        {
            get { return _BackupPort; }
            set { _BackupPort = value; }
        }


        public bool ConfirmDelete
        {
            get { return _ConfirmDelete; }
            set { _ConfirmDelete = value; }
        }


        public bool WrapText
        {
            get { return _WrapText; }
            set { _WrapText = value; }
        }

        public bool ShowRowNumbers
        {
            get { return _ShowRowNumbers; }
            set { _ShowRowNumbers = value; }
        }
        public bool ZebraStripes
        {
            get { return _ZebraStripes; }
            set { _ZebraStripes = value; }
        }


        //
        // PATHS
        //
        public bool ShowGridLines
        {
            get { return _ShowGridLines; }
            set { _ShowGridLines = value; }
        }

        public string LastDirectory
        {
            get { return _LastDirectory; }
            set { _LastDirectory = value; }
        }

    }
}
