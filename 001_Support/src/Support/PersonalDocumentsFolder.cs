using System.Collections.Generic;
using System.IO;
using CymeNex.ApplicationData;

namespace Support
{
	/// <summary>
	/// Provides abstracted access to Data Documents stored in the Local Storage area.
	/// </summary>
	internal class PersonalDocumentsFolder : StorageFolder, IDocumentLocations
	{
		/// <param name="applicationFolder">Application folder name.</param>
		public PersonalDocumentsFolder(string applicationFolder)
			: base(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), applicationFolder)
		{
		}

		/// <summary>
		/// A list of additional external storage location that may have been attached. 
		/// </summary>
		public IList<DocumentStorageLocation> Locations
		{
			// A new list holding one read-only location for this folder is built on every access.
			get
			{
				return new List<DocumentStorageLocation>()
				{
					new DocumentStorageLocation(this.FolderPath,  false)
				};
			}
		}

		/// <summary>
		/// The folder of this storage is the default location.
		/// </summary>
		public string DefaultLocation
		{
			get
			{
				return this.FolderPath;
			}
		}

		/// <summary>
		/// Checks if the supplied file path relates to a document contained within this storage.
		/// </summary>
		/// <param name="path">File System path to check.</param>
		/// <returns>A value indicating if the supplied path is contained within this storage.</returns>
		public bool HasLocation(string path)
		{
			if (!Path.IsPathRooted(path))
			{
				return false;
			}

			if (path.Length >= 2 && path.Substring(0, 2) == StringTable.GetString(83634))
			{
				return true;
			}

			if (path.Contains(StringTable.GetString(10585)))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Creates an absolute OS file path from the supplied shortened reference. 
		/// </summary>
		/// <param name="path">File path as stored in the SettingsFile or RepositoryResource</param>
		/// <returns>An absolute file path</returns>
		public string GetLocationPath(string path)
		{
			// Stored and absolute paths are the same here, so both conversions return the input
			// unchanged.
			return path;
		}

		/// <summary>
		/// Creates an  OS file path from the absolute path reference.
		/// </summary>
		/// <param name="path">File path as needed by SettingsFile or RepositoryResource</param>
		/// <returns>An absolute file path from whatever OS we are running as</returns>
		public string GetLocationName(string path)
		{
			return path;
		}
	}
}
