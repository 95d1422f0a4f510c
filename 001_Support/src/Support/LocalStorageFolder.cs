using System;
using System.Collections.Generic;
using System.IO;

namespace Support
{
	/// <summary>
	/// Provides abstracted access to Data Documents stored in the Local Storage area.
	/// </summary>
	internal class LocalStorageFolder : StorageFolder, IFileSystem
	{
		/// <param name="applicationFolder">Application folder name.</param>
		/// <param name="subFolder">Folder within the application folder.</param>
		public LocalStorageFolder(string applicationFolder, string subFolder)
			: base(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), applicationFolder + StringTable.GetString(10587) + subFolder)
		{
		}

		/// <summary>
		/// The folder of this storage, ending with a separator.
		/// </summary>
		public string RootDirectory
		{
			get
			{
				return this.FolderPath;
			}
		}

		/// <summary>
		/// Determines if a settings file with the given name exists in the file system.
		/// </summary>
		/// <param name="fileName">Name of the settings file to find.</param>
		/// <returns>True if the settings file exists.</returns>
		public bool FileExists(string fileName)
		{
			// FolderPath already ends with a separator, so the file name is appended as is.
			return File.Exists(this.FolderPath + fileName);
		}

		/// <summary>
		/// Finds the named settings file and returns a text writer for saving text data to it.
		/// </summary>
		/// <param name="fileName">Name of the file to write.</param>
		/// <returns>StreamWriter to write to</returns>
		public StreamWriter CreateTextWriter(string fileName)
		{
			// Opening a writer creates the file or overwrites an existing one.
			return new StreamWriter(this.FolderPath + fileName);
		}

		/// <summary>
		/// Finds the named settings file and returns a text reader to read the text information contained within.
		/// </summary>
		/// <param name="fileName">Name of the file to read.</param>
		/// <returns>StreamReader to read from.</returns>
		public StreamReader OpenRead(string fileName)
		{
			return new StreamReader(this.FolderPath + fileName);
		}

		/// <summary>
		/// List contained data documents.
		/// </summary>
		/// <param name="subFolder">Sub folder in which the documents are located e.g. "Database" </param>
		/// <param name="extension">File extension</param>
		/// <param name="sorted">True if we want the file names sorted.</param>
		/// <returns>List of file names</returns>
		public IList<string> ListFiles(string subFolder, string extension, bool sorted)
		{
			// Add in the prefix
			if (!extension.StartsWith(StringTable.GetString(7013)))
			{
				extension = StringTable.GetString(7013) + extension;
			}

			string directory = this.ResolvePath(subFolder);

			if (!Directory.Exists(directory))
			{
				// No files if no directory exists e.g. the Database directory if there are no databases to open.
				return new List<string>();
			}

			List<string> fileNames = new List<string>();
			foreach (string filePath in Directory.GetFiles(directory))
			{
				// The match is a case-sensitive suffix test on the full path, so a file whose
				// extension differs only in case is left out.
				if (filePath.EndsWith(extension))
				{
					fileNames.Add(Path.GetFileNameWithoutExtension(filePath));
				}
			}

			if (sorted)
			{
				// Sort uses the current culture's string comparison.
				fileNames.Sort();
			}

			return fileNames;
		}

		/// <summary>
		/// Finds the named data file and returns a binary writer for saving binary data to it.
		/// </summary>
		/// <param name="subFolder">Data document directory</param>
		/// <param name="fileName">File name with extension</param>
		/// <returns>BinaryWriter</returns>
		public BinaryWriter CreateBinaryWriter(string subFolder, string fileName)
		{
			string directory = ResolvePath(subFolder);

			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			// FileMode.Create replaces any existing file of that name; the caller owns and must
			// dispose the returned writer.
			return new BinaryWriter(new FileStream(directory + fileName, FileMode.Create, FileAccess.Write));
		}

		/// <summary>
		/// Finds the named settings file and returns a text writer for saving text data to it. If the directory isn't found it is created.
		/// </summary>
		/// <param name="subFolder">Document directory</param>
		/// <param name="fileName">File name to write</param>
		/// <returns>StreamWriter</returns>
		public StreamWriter CreateTextWriter(string subFolder, string fileName)
		{
			string directory = this.ResolvePath(subFolder);

			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			return new StreamWriter(directory + fileName);
		}

		/// <summary>
		/// Deletes the named file from the given directory.
		/// </summary>
		/// <param name="subFolder">Data document directory</param>
		/// <param name="fileName">File name including extension</param>
		/// <returns>True if the file has been deleted.</returns>
		public bool TryCopyFile(string subFolder, string fileName)
		{
			// Despite its name, this deletes the file; a missing file or any failure is logged and
			// reported as false rather than thrown.
			try
			{
				string filePath = this.ResolvePath(subFolder) + fileName;
				if (!File.Exists(filePath))
				{
					throw new ApplicationException(StringTable.GetString(112436) + filePath);
				}

				File.Delete(filePath);
				return true;
			}
			catch (Exception exception)
			{
				LogWriter.Current.WriteLine(exception.Message);
				return false;
			}
		}
	}
}
