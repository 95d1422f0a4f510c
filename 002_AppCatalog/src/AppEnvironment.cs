using System;
using System.Reflection;

namespace App.Catalog
{
    /// <summary>
    /// Lets us know about where content resides...
    /// </summary>
    internal class AppEnvironment
    {
        /// <summary>
        /// Set once SetDataFolderName has been called, and never reset.
        /// </summary>
        private bool mDataFolderChanged;

        /// <summary>
        /// The single instance.
        /// </summary>
        public static AppEnvironment instance;

        /// <summary>
        /// Gets the single instance.
        /// </summary>
        public static AppEnvironment Instance
        {
            get
            {
                // Created on first use through Instance.
                if ( instance == null )
                {
                    instance = new AppEnvironment();
                }
                return instance;
            }
        }

        /// <summary>
        /// Default data folder name; DevelopmentMode may append a suffix to it.
        /// </summary>
        private string mDataFolderName = "SyncServer";

        private AppEnvironment()
        {
        }

        /// <summary>
        /// Gets the name of the data folder.
        /// </summary>
        public string DataFolderName
        {
            get { return mDataFolderName; }
        }

        /// <summary>
        /// Gets the app version.
        /// </summary>
        /// <value>The app version.</value>
        public string VersionLabel
        {
            get {
                var a = Assembly.GetEntryAssembly().GetName();
                return a.Version.Major.ToString() + "."  + a.Version.Minor.ToString( "d2" ) + "." + a.Version.ToString() + "\n";
            }
        }

        /// <summary>
        /// Gets the system information.
        /// </summary>
        public IDisplayInfo StorageRoot
        {
            get { return new SystemInfo(); }
        }

        /// <summary>
        /// Gets the application data folder.
        /// </summary>
        /// <value>The data folder.</value>
        public IFileSystem DataFolder
        {
            // A new object on every access, built from the current DataFolderName, so a rename
            // affects later calls only.
            get { return new AppDataStorage( "AppData", DataFolderName ); }
        }

        /// <summary>
        /// Gets the settings store.
        /// </summary>
        public IPackageIndex SettingsStore
        {
            // The name is "Open Recent Db" followed by the data folder name, "Open Recent
            // DbSyncServer" by default.
            get { return new DocumentsStorage( "Open Recent Db" + DataFolderName ); }
        }

        /// <summary>
        /// Remote storage is not supported.
        /// </summary>
        public IArchiveSource RemoteStore
        {
            // Always throws; remote storage is not available in this program.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Sets the name of the data folder.
        /// </summary>
        /// <param name="name">The folder name.</param>
        internal void SetDataFolderName( string name )
        {
            mDataFolderChanged = true;
            mDataFolderName = name;
        }

        /// <summary>
        /// Gets whether the data folder name was changed.
        /// </summary>
        internal bool DataFolderChanged
        {
            get { return mDataFolderChanged; }
        }
    }
}
