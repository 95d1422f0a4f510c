/*
 * Holds the mobile-related settings (an enabled flag, a port and four boolean preferences) and
 * loads and saves them in their own XML file. As with AppOptions, Instance builds the shared
 * object lazily: defaults come from the field initialisers, and MobileOptionsReader overwrites
 * whichever attributes the file supplies. CreateDefault returns a defaults-only object that never
 * reads the file and cannot be saved, because Save accepts only the shared instance and passes it
 * to MobileOptionsWriter.
 */
using System;
using System.Linq;
using System.IO;


namespace App.Catalog
{
    class MobileOptions : ConfigBase
    {
        private const string FILENAME_CONFIG_OPTIONS_MOBILE_LOCAL = "optionsmobile.kb2cfg";

        /// <summary>
        /// Null until the first Instance read, and again after ResetInstance; a constructor that
        /// throws while reading leaves it null, so the next access retries.
        /// </summary>
        private static MobileOptions _Instance;
        private bool _Enabled;
        private Int32 _Port = 49050;
        private bool _ShowHints = true;
        private bool _ShowTooltips = true;
        private bool _AutoConnect = true;
        private bool _CompressData = true;

        public static MobileOptions Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new MobileOptions(true);
                }

                return _Instance;
            }
        }


        internal static void ResetInstance()
        {
            _Instance = null;
        }

        public static MobileOptions CreateDefault()
        {
            return new MobileOptions(false);
        }

        private MobileOptions(bool LoadFromFile)
        {
            // Don't load from file if false
            if (LoadFromFile)
            {
                // Without the file, every setting keeps its field default, for example Enabled
                // false and Port 49050.
                if (AppEnvironment.Instance.FileIO.FileExists(FILENAME_CONFIG_OPTIONS_MOBILE_LOCAL))
                {
                    try
                    {
                        // Open the file using a stream reader
                        using (StreamReader TheFile = AppEnvironment.Instance.FileIO.OpenTextFileForRead(FILENAME_CONFIG_OPTIONS_MOBILE_LOCAL))
                        {
                            MobileOptionsReader TheOptionsParser = new MobileOptionsReader(TheFile, this);
                            TheOptionsParser.Read();
                        }
                    }
                    catch (Exception e)
                    {
                        // Parse failures, including unknown elements reported by the reader,
                        // surface as this exception with the original kept as the inner exception.
                        throw new ApplicationException("There was a problem reading the mobile options file.", e);
                    }
                }
            }
        }

        public void Save()
        {
            // After ResetInstance, this comparison builds a new shared object, so an object
            // obtained earlier is refused.
            if (this != MobileOptions.Instance)
            {
                throw new ApplicationException("Can't Save() using a non singleton instance of Options! This should not happen..");
            }

            using (StreamWriter TheFile = AppEnvironment.Instance.FileIO.OpenTextFileForWrite(FILENAME_CONFIG_OPTIONS_MOBILE_LOCAL))
            {
                MobileOptionsWriter TheSaver = new MobileOptionsWriter(this);
                TheSaver.Write(TheFile);
            }
        }

        //
        // Properties
        //

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }


        public Int32 Port
        {
            get { return _Port; }
            set { _Port = value; }
        }


        public bool ShowHints
        {
            get { return _ShowHints; }
            set { _ShowHints = value; }
        }


        public bool ShowTooltips
        {
            get { return _ShowTooltips; }
            set { _ShowTooltips = value; }
        }


        public bool AutoConnect
        {
            get { return _AutoConnect; }
            set { _AutoConnect = value; }
        }

        public bool CompressData
        {
            get { return _CompressData; }
            set { _CompressData = value; }
        }

    }
}
