using System;
using System.IO;

namespace CymeNex.ApplicationSettings
{
	/// <summary>
	/// Class representing a recently opened database.
	/// </summary>
	public class RecentDatabase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="fullPath">Full path to database XML file.</param>
		public RecentDatabase(string fullPath)
		{
			this.path=fullPath;
		}

		/// <summary>
		/// Returns the full path of the file, or URL.
		/// </summary>
		public string FullPath
		{
			get
			{
				return path;
			}
		}

		/// <summary>
		/// Gets the full path, converted for the application settings storage and which, when used as input to RecentDatabase, will produce the same results.
		/// </summary>
		public string FullPathConvertedForStorage
		{
			get
			{
				// The settings store does the conversion. The result, passed back to the
				// constructor, must give an equal FullPath.
				return Support.AppContext.Instance.SettingsStore.GetLocationName(path);
			}
		}

		/// <summary>
		/// Returns the name of the database file without the extension and without the path, or the URL.
		/// </summary>
		public string Name
		{
            get
            {
                try
                {
                    // GetFileNameWithoutExtension throws on invalid path characters. In that case
                    // the whole text is returned unchanged, for example a URL.
                    return Path.GetFileNameWithoutExtension(FullPath);
                }
                catch (Exception)
                {
                    return FullPath;
                }
            }
		}

		/// <summary>
		/// Returns whether the full path matches the given full path, ignoring case and whitespace.
		/// </summary>
        /// <param name="fullPath">Full path to test.</param>
        public bool FullPathMatches(string fullPath)
        {
            // Comparison ignores case and surrounding spaces, so " C:\Data\A.xml" matches
            // "c:\data\a.xml". A null argument throws.
            return FullPath.ToUpper().Trim() == fullPath.ToUpper().Trim();
        }

		/// <summary>
		/// Full path to database.
		/// </summary>
		private string path;
	}
}
