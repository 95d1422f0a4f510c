using System;
using System.IO;

namespace Support
{
	/// <summary>
	/// Storage of mobile version settings during running of this program.
	/// </summary>
	internal class MobileOptions : ISynchroniseSettings
	{
        /// <summary>
        /// Gets the default settings.
        /// </summary>
        public static MobileOptions Instance
        {
            get
            {
                if (defaultInstance == null)
                {
                    // Created on first use, which is when the file is read, so any load failure
                    // surfaces from this getter.
                    defaultInstance = new MobileOptions(true);
                }
                return defaultInstance;
            }
        }
        private static MobileOptions defaultInstance;

        /// <summary>
        /// Resets the static storage for default settings, which will load another copy of the settings from the config file next time they are required.
        /// </summary>
        internal static void ResetInstance()
	    {
            // The next Instance access re-reads the file. Objects obtained earlier cannot Save,
            // because they are no longer Instance.
            defaultInstance = null;
	    }

		/// <summary>
		/// Gets a clean, new group of mobile version settings.
		/// </summary>
		/// <returns>Fresh group application settings.</returns>
        public static MobileOptions CreateUnshared()
        {
            // An unshared copy keeps the field defaults: Enabled is false, the port is 49050 and
            // all four synchronise flags are true. The file is not read.
            return new MobileOptions(false);
        }
        private const string SettingsFileName = "optionsmobile.kb2cfg";

        private bool enabled;
        private int port = 49050;
        private bool synchroniseDatabaseSettings = true;
        private bool synchroniseTableSettings = true;
        private bool synchroniseForms = true;
        private bool synchroniseViews = true;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="loadFromFile">Whether to load from file or not.</param>
		private MobileOptions(bool loadFromFile)
        {
            // Load from file
            if (loadFromFile && AppContext.Instance.LogStorage.FileExists(StringTable.GetString(112989)))
            {
                try
                {
                    // Any read or parse failure is wrapped in an ApplicationException with the
                    // original as its inner exception.
                    using (System.IO.StreamReader textReader = AppContext.Instance.LogStorage.OpenRead(StringTable.GetString(112989)))
                    {
                        MobileOptionsReader loader = new MobileOptionsReader(textReader, this);
                        loader.Read();
                    }
                }
                catch (System.Exception exception)
                {
                    throw new System.ApplicationException(StringTable.GetString(112968), exception);
                }
            }
		}

		/// <summary>
		/// Writes the configuration for this assembly to the file in which the mobile version settings are stored.
		/// </summary>
		/// <exception cref="ApplicationException">If the object on which the method is called does not refer to the default mobile version settings.
		/// Call Instance to get a reference to the default mobile version settings.</exception>
        public void Save()
        {
            // Only the shared instance may write the file, so unshared copies cannot overwrite the
            // stored settings.
            if (this!=Instance)
            {
                throw new System.ApplicationException(StringTable.GetString(112795));
            }
            // Opening the writer replaces the whole file, and every option is written each time.
            using (System.IO.StreamWriter textWriter = AppContext.Instance.LogStorage.CreateTextWriter(StringTable.GetString(112989)))
            {
                MobileOptionsWriter writer = new MobileOptionsWriter(this);
                writer.Write(textWriter);
            }
        }

		/// <summary>
		/// Whether the mobile version is enabled.
		/// </summary>
		public bool Enabled
		{
            get
            {
            	return enabled;
            }
            set
            {
            	enabled=value;
            }
        }

		/// <summary>
		/// Port used by the mobile version.
		/// </summary>
	    public int Port
		{
            get
            {
                return port;
            }
            set
            {
                port=value;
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
	}

}
