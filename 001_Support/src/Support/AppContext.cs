/*
 * Process-wide holder of the application's base path, created lazily on first use of Instance. The
 * storage objects are built fresh on every access from the current base path, so a call to
 * SetBasePath also changes the log and settings locations returned afterwards.
 */
using System;
using System.Reflection;

namespace Support
{
    /// <summary>
    /// Holds the application's base path and gives access to its storage locations.
    /// </summary>
    internal class AppContext
    {
        private bool isPathOverridden;

        public static AppContext instance;

        public static AppContext Instance {
            get {
                if (instance == null)
                    instance = new AppContext();

                return instance;
            }
        }

        private string basePath = StringTable.GetString(3200);

        private AppContext() {
        }

        public string BasePath {
            get { return basePath; }
        }

        /// <summary>
        /// Joins the entry assembly's major number, a separator, the minor number in a string table
        /// format, another separator, the full version and a closing string.
        /// </summary>
        public string VersionString {
            get {
                AssemblyName name = Assembly.GetEntryAssembly().GetName();
                return name.Version.Major.ToString() + StringTable.GetString(7013)
                    + name.Version.Minor.ToString(StringTable.GetString(3254)) + StringTable.GetString(3251)
                    + name.Version.ToString() + StringTable.GetString(3109);
            }
        }

        public IPathConfiguration SystemInfo {
            get { return new OperatingSystemInfo(); }
        }

        public IFileSystem LogStorage {
            get { return new LocalStorageFolder(StringTable.GetString(3257), BasePath); }
        }

        public IDocumentLocations SettingsStore {
            get { return new PersonalDocumentsFolder(StringTable.GetString(3233) + BasePath); }
        }

        /// <summary>
        /// Always throws NotSupportedException.
        /// </summary>
        public IDocumentStore Reserved {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Records that the path was replaced, so callers can tell it apart from the default.
        /// </summary>
        internal void SetBasePath(string path) {
            isPathOverridden = true;
            basePath = path;
        }

        internal bool IsPathOverridden {
            get { return isPathOverridden; }
        }
    }
}
