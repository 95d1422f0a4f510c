using System.Linq;
  

namespace App.Catalog {
    /// <summary>
    /// Development mode settings.
    /// </summary>
    internal class DevelopmentMode
    {
        /// <summary>
        /// Whether the temporary data folder is in use.
        /// </summary>
        private static bool mTempFolderCreated;

        /// <summary>
        /// Temporary data folder suffix.
        /// </summary>
        private const string c_constZIP_ARCHIVE_DB_FOLDER_NAME = "_DEV__TEMP";

        /// <summary>
        /// The suffix is appended only if absent, so repeat calls change nothing. TempFolderCreated
        /// is true only when a call renamed the folder. The data folder and settings store are
        /// built from DataFolderName on each access, so they follow the rename.
        /// </summary>
        public static void EnsureTempFolder()
        {
            // our convention is to place the temporary files in this target folder
            if ( !AppEnvironment.Instance.DataFolderName.Contains( c_constZIP_ARCHIVE_DB_FOLDER_NAME ) ) {
                AppEnvironment.Instance.SetDataFolderName( AppEnvironment.Instance.DataFolderName + c_constZIP_ARCHIVE_DB_FOLDER_NAME );

                mTempFolderCreated = true;
            }
        }

        public static bool TempFolderCreated {
            get {
                return mTempFolderCreated;
            }
        }

        /// <summary>
        /// Data folder path
        /// </summary>
        public static string DataDirectory {
            get {
                // Built anew on each read from the current data folder name.
                return AppEnvironment.Instance.DataFolder.Root; 
            }
        }

        /// <summary>
        /// Settings folder path
        /// </summary>
        public static string ConfigDirectory {
            get {
                return AppEnvironment.Instance.SettingsStore.Location; 
            }
        }
    }
}
