using System.Reflection;

namespace BriteVan.Utility {
    /// <summary>
    /// Used to get the current version number.
    /// </summary>
    public static class VersionHelper {

        /// <summary>
        /// Gets the version string.
        /// </summary>
        public static string VersionString {
            get {
                // Reads the file version of the assembly holding this class; throws
                // NullReferenceException if that attribute is absent.
                var attribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>();
                return attribute.Version;
            }
        }
    }
}
