using System;
using System.IO;

namespace Support
{
	/// <summary>
	/// Provides abstracted access to directories and files within a Repository on disk.
	/// </summary>
	internal class StorageFolder
	{

		/// <summary>
		/// Absolute path to the repository on disk.
		/// </summary>
		private string folderPath;

		/// <param name="rootFolder">Root folder for this storage area.</param>
		/// <param name="repositoryId">Repository identifier from storage</param>
		public StorageFolder(string rootFolder, string repositoryId)
		{
			this.folderPath = rootFolder;

			// Always ensure the path ends with a separator
			if (!this.folderPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				this.folderPath = this.folderPath + System.IO.Path.DirectorySeparatorChar.ToString();
			}

			this.folderPath += repositoryId;

			// The folder is created at construction, so merely building a storage object touches
			// the file system.
			if (!Directory.Exists(this.folderPath))
			{
				Directory.CreateDirectory(this.folderPath);
			}

			this.folderPath = this.folderPath + System.IO.Path.DirectorySeparatorChar.ToString();
		}

		/// <summary>
		/// The root directory where all files are stored.
		/// </summary>
		public string FolderPath
		{
			get
			{
				return this.folderPath;
			}
		}

		/// <summary>
		/// Appends the supplied name to the absolute path of the storage location.
		/// </summary>
		/// <param name="subFolder">SubFolder</param>
		/// <returns>Root path of the storage location with the subFolder appended.</returns>
		public string ResolvePath(string subFolder)
		{
			return this.FolderPath + subFolder + System.IO.Path.DirectorySeparatorChar.ToString();
		}
	}
}
