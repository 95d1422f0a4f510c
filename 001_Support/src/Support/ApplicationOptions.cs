using System;
using System.IO;
using System.Collections.Generic;

using CymeNex.ApplicationSettings;

namespace Support
{
	/// <summary>
	/// Storage of application settings during running of this program.
	/// </summary>
	public class ApplicationOptions : ISynchroniseSettings, IActivatableItem
	{
        /// <summary>
        /// Gets the default settings.
        /// </summary>
        public static ApplicationOptions Instance
        {
            get
            {
                // Created on first use, which is when the file is read. Any load failure therefore
                // surfaces from this getter.
                if (defaultInstance == null)
                {
                    defaultInstance = new ApplicationOptions(true);
                }
                return defaultInstance;
            }
        }
        private static ApplicationOptions defaultInstance;

        /// <summary>
        /// Resets the static storage for default settings, which will load another copy of the settings from the config file next time they are required.
        /// </summary>
        internal static void ResetInstance()
	    {
            // The next Instance access re-reads the file. Objects obtained earlier keep their old
            // values and can no longer Save, because they are not Instance.
            defaultInstance = null;
	    }

		/// <summary>
		/// Gets a clean, new group of application settings.
		/// </summary>
		/// <returns>Fresh group application settings.</returns>
	    public static ApplicationOptions CreateUnshared()
	    {
            // Unshared copies hold only the defaults, never read the file, and throw if Save is
            // called on them.
            return new ApplicationOptions(false);
	    }
        private const string SettingsFileName = "options.kb2cfg";
        private bool autoSaveEnabled = false;

        private Dictionary<ColourId, CymeNex.ApplicationSettings.Colour> colours;
        private uint fontSize = 10u;
        private uint cellPadding = 4u;
        private uint borderWidth = 3u;
        private int listenPort = 49050;
        private int secondaryPort = 49051;
        private bool showHiddenTables = true;
        private int retryCount = 49050;
        private bool synchroniseDatabaseSettings = true;
        private bool synchroniseTableSettings = true;
        private bool synchroniseForms = true;
        private bool synchroniseViews = true;
        private bool showTips = true;
        private string language = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loadFromFile">Whether to load from file or not.</param>
		private ApplicationOptions(bool loadFromFile)
        {
            // The dictionary must exist before the SetColour calls below, which fill in the
            // defaults.
            colours = new Dictionary<ColourId, CymeNex.ApplicationSettings.Colour>();

            // Load in defaults for when there are no values set.
            this.DefaultDatabasePath = "";
            // Defaults are set before loading, so the file only overrides the entries it contains.
            // Colours absent from the file keep these values.
            SetColour(ColourId.HorizontalGridline, new CymeNex.ApplicationSettings.Colour(0.75f, 0.75f, 0.8f));
            SetColour(ColourId.VerticalGridLine, new CymeNex.ApplicationSettings.Colour(0.75f, 0.75f, 0.8f));
            SetColour(ColourId.Text, new CymeNex.ApplicationSettings.Colour(0.00f, 0.00f, 0.0f));
            SetColour(ColourId.TextDeletedRow, new CymeNex.ApplicationSettings.Colour(0.75f, 0.00f, 0.0f));
            SetColour(ColourId.RowBackground, new CymeNex.ApplicationSettings.Colour(1.00f, 1.00f, 1.0f));
            SetColour(ColourId.RowBackgroundAlternate, new CymeNex.ApplicationSettings.Colour(0.8f, 0.95f, 0.7f));
            SetColour(ColourId.SelectedText, new CymeNex.ApplicationSettings.Colour(0.00f, 0.00f, 0.0f));
            SetColour(ColourId.SelectedRowBackground, new CymeNex.ApplicationSettings.Colour(0.4f, 0.7f, 1.0f));
            SetColour(ColourId.SelectedCellBorder, new CymeNex.ApplicationSettings.Colour(0.1f, 0.2f, 1.0f));

            // Load from file
            if (loadFromFile && AppContext.Instance.LogStorage.FileExists(StringTable.GetString(112846)))
            {
                try
                {
                    // Any read or parse failure, such as an unknown element or an unknown colour
                    // name, is wrapped in an ApplicationException with the original as its inner
                    // exception.
                    using (System.IO.StreamReader textReader = AppContext.Instance.LogStorage.OpenRead(StringTable.GetString(112846)))
                    {
                        ApplicationOptionsReader loader = new ApplicationOptionsReader(textReader, this);
                        loader.Read();
                    }
                }
                catch (System.Exception exception)
                {
                    throw new System.ApplicationException(StringTable.GetString(112895), exception);
                }
            }
		}

		/// <summary>
		/// Writes the configuration for this assembly to the default configuration file.
		/// </summary>
		/// <exception cref="ApplicationException">If the object on which the method is called does not refer to the default configuration object.
		/// Call Instance to get a reference to the default configuration object.</exception>
        public void Save()
        {
            // Only the shared instance may write the file. Edits made on an unshared copy must be
            // applied to Instance before calling Save.
            if (this!=Instance)
            {
                throw new System.ApplicationException(StringTable.GetString(112795));
            }
            // Opening the writer replaces the whole file, and every value is written from this
            // object.
            using (System.IO.StreamWriter textWriter = AppContext.Instance.LogStorage.CreateTextWriter(StringTable.GetString(112846)))
            {
                SettingsXmlWriter writer = new SettingsXmlWriter(this);
                writer.Write(textWriter);
            }
        }

		/// <summary>
		/// The Options window's "default online templates" choice, kept in ShowTips.
		/// </summary>
		bool IActivatableItem.IsActive
		{
			get
			{
				return this.ShowTips;
			}
		}

		/// <summary>
		/// Template source used when IsActive is false: the custom address, kept in Language.
		/// </summary>
		string IActivatableItem.DisplayName
		{
			get
			{
				return this.Language;
			}
		}

		/// <summary>
		/// Default path of databases.
		/// </summary>
	    public string DefaultDatabasePath
		{
            get
            {
                return defaultDatabasePath;
            }
            set
            {
                defaultDatabasePath = value;
            }
        }
        private string defaultDatabasePath = "";

		/// <summary>
		/// Flag stored with the application settings.
		/// </summary>
	    public bool AutoSaveEnabled
		{
            get
            {
                return autoSaveEnabled;
            }
            set
            {
                autoSaveEnabled = value;
            }
        }

		/// <summary>
		/// Family of colours used for display.
		/// </summary>
		public enum ColourId
		{
			/// <summary>
			/// Horizontal gridline colour.
			/// </summary>
			HorizontalGridline,

			/// <summary>
			/// Vertical gridline colour.
			/// </summary>
			VerticalGridLine,

			/// <summary>
			/// Text colour.
			/// </summary>
			Text,

			/// <summary>
			/// Colour of text for deleted rows.
			/// </summary>
			TextDeletedRow,

			/// <summary>
			/// Row background colour.
			/// </summary>
			RowBackground,

			/// <summary>
			/// Row background colour for every second row.
			/// </summary>
			RowBackgroundAlternate,

			/// <summary>
			/// Selected text colour.
			/// </summary>
			SelectedText,

			/// <summary>
			/// Selected row background colour.
			/// </summary>
			SelectedRowBackground,

			/// <summary>
			/// Selected cell border colour.
			/// </summary>
			SelectedCellBorder,
		}

		/// <summary>
		/// Gets the colour for a family of colour used for display.
		/// </summary>
		/// <param name="colourId">Type of colour to get.</param>
		/// <returns>A copy of the colour, or null if no colour is set for this family.</returns>
        public Colour GetColour(ColourId colourId)
        {
        	// An absent key and a stored null both mean the colour is unset.
        	if (!colours.ContainsKey(colourId))
        	{
        		return null;
        	}
        	if (colours[colourId]==null)
        	{
        		return null;
        	}
			// Returns a copy, so editing it does not change the stored setting without a call to
			// SetColour.
			return new Colour(colours[colourId]);
        }

		/// <summary>
		/// Sets the colour for a family of colour used for display.
		/// </summary>
		/// <param name="colourId">Type of colour to set.</param>
		/// <param name="colour">Colour to set, or null to remove the value.</param>
        public void SetColour(ColourId colourId, Colour colour)
        {
            // Passing null keeps the key but stores null; GetColour treats that the same as an
            // absent key.
            if (colours.ContainsKey(colourId))
            {
            	if (colour==null)
            	{
					colours[colourId]=null;
            	}
            	else
            	{
					colours[colourId]=new Colour(colour);
            	}
            }
            else
            {
				colours.Add(colourId, colour);
            }
        }

		/// <summary>
		/// Sets the colour for a family of colour used for display using the given Id as a string.
		/// </summary>
		/// <param name="colourId">Id of colour to set.</param>
		/// <param name="colour">Colour to set, or null to remove the value.</param>
        public void SetColourByName(string colourId, Colour colour)
        {
        	ColourId parsedColourId;
            // Enum.TryParse is case-sensitive and also accepts numeric text, so "2" parses as
            // Text. Any other unknown name throws.
            if (!Enum.TryParse(colourId, out parsedColourId))
            {
                throw new System.ApplicationException(StringTable.GetString(112801) + colourId);
            }
            this.SetColour(parsedColourId, colour);
        }

		/// <summary>
		/// Font size.
		/// </summary>
	    public uint FontSize
		{
            get
            {
                return fontSize;
            }
            set
            {
                fontSize=value;
            }
        }

		/// <summary>
		/// Set of allowable font sizes to offer in font menus.
		/// </summary>
        public IReadOnlyList<uint> FontSizeOptions
        {
            get
            {
                List<uint> allowableFontSizes = new List<uint>();
                // Gives 5 to 12, then 14, 16 and 18, which is 11 sizes. A stored size outside that
                // set, such as 13, is appended last so it stays selectable.
                for (uint i = 5; i <= 12; i++)
                {
                    allowableFontSizes.Add(i);
                }
                for (uint j = 14; j <= 18; j = j + 2)
                {
                    allowableFontSizes.Add(j);
                }
                if (!allowableFontSizes.Contains(fontSize))
                {
                    allowableFontSizes.Add(fontSize);
                }
                return allowableFontSizes;
            }
        }

		/// <summary>
		/// Padding of cells.
		/// </summary>
	    public uint CellPadding
		{
            get
            {
                return cellPadding;
            }
            set
            {
                cellPadding=value;
            }
        }

		/// <summary>
		/// Set of allowable cell paddings to offer in menus.
		/// </summary>
        public IReadOnlyList<uint> CellPaddingOptions
        {
            get
            {
                List<uint> allowableHorizontalCellSpacings = new List<uint>();
                // Offers 0 to 10, which is 11 values. A current value outside that range is
                // appended last.
                for (uint i = 0; i <= 10; i++)
                {
                    allowableHorizontalCellSpacings.Add(i);
                }
                if (!allowableHorizontalCellSpacings.Contains(cellPadding))
                {
                    allowableHorizontalCellSpacings.Add(cellPadding);
                }
                return allowableHorizontalCellSpacings;
            }
        }

		/// <summary>
		/// Width of borders.
		/// </summary>
	    public uint BorderWidth
		{
            get
            {
                return borderWidth;
            }
            set
            {
                borderWidth=value;
            }
        }

        /// <summary>
        /// Set of allowable border widths to offer in menus.
        /// </summary>
        public IReadOnlyList<uint> BorderWidthOptions
        {
            get
            {
                List<uint> allowableVerticalCellSpacings = new List<uint>();
                // Offers 0 to 10, which is 11 values. A current value outside that range is
                // appended last.
                for (uint i = 0; i <= 10; i++)
                {
                    allowableVerticalCellSpacings.Add(i);
                }
                if (!allowableVerticalCellSpacings.Contains(borderWidth))
                {
                    allowableVerticalCellSpacings.Add(borderWidth);
                }
                return allowableVerticalCellSpacings;
            }
        }

        /// <summary>
        /// Port to listen on.
        /// </summary>
	    public int ListenPort
		{
            get
            {
                return listenPort;
            }
            set
            {
                listenPort=value;
            }
        }

		/// <summary>
		/// Secondary port.
		/// </summary>
        public int SecondaryPort
        {
            get
            {
                return secondaryPort;
            }
            set
            {
                secondaryPort = value;
            }
        }

		/// <summary>
		/// Whether hidden tables are shown.
		/// </summary>
	    public bool ShowHiddenTables
		{
            get
            {
                return showHiddenTables;
            }
            set
            {
                showHiddenTables=value;
            }
        }

		/// <summary>
		/// Number of retries.
		/// </summary>
        public int RetryCount
        {
            get
            {
                return retryCount;
            }
            set
            {
                retryCount = value;
            }
        }

		/// <summary>
		/// Whether to sychronise database settings file or not.
		/// </summary>
        public bool SynchroniseDatabaseSettings
        {
            get
            {
                return synchroniseDatabaseSettings;
            }
            set
            {
                synchroniseDatabaseSettings = value;
            }
        }

		/// <summary>
		/// Whether to sychronise table settings files or not.
		/// </summary>
        public bool SynchroniseTableSettings
        {
            get
            {
                return synchroniseTableSettings;
            }
            set
            {
                synchroniseTableSettings = value;
            }
        }

		/// <summary>
		/// Whether to sychronise form settings files or not.
		/// </summary>
        public bool SynchroniseForms
        {
            get
            {
                return synchroniseForms;
            }
            set
            {
                synchroniseForms = value;
            }
        }

		/// <summary>
		/// Whether to sychronise view settings files or not.
		/// </summary>
        public bool SynchroniseViews
        {
            get
            {
                return synchroniseViews;
            }
            set
            {
                synchroniseViews = value;
            }
        }

		/// <summary>
		/// Whether to show tips.
		/// </summary>
        public bool ShowTips
        {
            get
            {
                return showTips;
            }
            set
            {
                showTips = value;
            }
        }

		/// <summary>
		/// Language of the user interface.
		/// </summary>
        public string Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }
	}

}
