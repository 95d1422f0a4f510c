using System.IO;

namespace Support
{
	/// <summary>
	/// Represents a database file on disc.
	/// </summary>
	internal class DatabaseFileInfo
	{
		/// <summary>
		/// The name of the database without the extension.
		/// </summary>
		private string nameWithoutExtension;
		/// <summary>
		/// The path to the file including the name and the extension.
		/// </summary>
		private string fullPath;

		/// <summary>
		/// Provides storage for information about the database file on the file system.
		/// </summary>
		/// <param name="path">File system path to the Database File</param>
		public DatabaseFileInfo(string path)
		{
			// The name is taken from the last path segment without its extension, so a path ending
			// in a separator gives an empty name.
			this.FullPath = path;
			this.NameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(path);
		}

		/// <summary>
		/// The name of the database without the extension.
		/// </summary>
		public string NameWithoutExtension
		{
			get { return nameWithoutExtension; }
			private set { nameWithoutExtension = value; }
		}

		/// <summary>
		/// The path to the file including the name and the extension.
		/// </summary>
		public string FullPath
		{
			get { return fullPath; }
			private set { fullPath = value; }
		}
	}
}
