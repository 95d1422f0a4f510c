using Support;

namespace CymeNex.ApplicationData
{
	/// <summary>
	/// A location where data is stored. It can be read only or read and write.
	/// </summary>
	public class DocumentStorageLocation
	{
		/// <summary>
		/// File system path to where the document store resides on disk.
		/// </summary>
		private readonly string absolutePath;

		/// <summary>
		/// The name of the document location.
		/// </summary>
		private readonly string name;

		/// <summary>
		/// True if this is a removable storage location i.e. USB thumb drive.
		/// </summary>
		private readonly bool isRemovable;

		/// <summary>
		/// A location where data is stored.
		/// </summary>
		/// <param name="path">Absolute path to the repository folder on the device.</param>
		/// <param name="isWritable">True if we can write to this location, otherwise false.</param>
		internal DocumentStorageLocation(string path, bool isWritable)
		{
			// The display name is derived from the path before the trailing separator is added
			// below.
			this.absolutePath = path;
			this.name = CorrectDisplayText(path, isWritable);
			// The removable flag takes its value from isWritable, so a writable location always
			// reports as removable.
			this.isRemovable = isWritable;
			// Ensure this path always ends with a separator, so that when we append a repository ID it works
			if (!this.AbsolutePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				this.absolutePath = this.AbsolutePath + System.IO.Path.DirectorySeparatorChar.ToString();
			}
		}

		/// <summary>
		/// Absolute path to the repository.
		/// </summary>
		public string AbsolutePath
		{
			get
			{
				return this.absolutePath;
			}
		}

		/// <summary>
		/// The name of the document location.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// True if this store can be removed from the computer e.g. USB storage device.
		/// </summary>
		public bool IsRemovable
		{
			get
			{
				return this.isRemovable;
			}
		}

		/// <summary>
		/// Converts the text so that it makes sense when displayed to the user.
		/// </summary>
		/// <param name="path">Original path.</param>
		/// <param name="isWritable">True if this is a writable store.</param>
		/// <returns>Path corrected for display.</returns>
		private string CorrectDisplayText(string path, bool isWritable)
		{
			// Two string-table fragments are removed, then everything from the first match of a
			// third is cut off; the result is then prefixed according to writability.
			path = path.Replace(StringTable.GetString(112501), "");
			path = path.Replace(StringTable.GetString(112482), "");
			int index = path.IndexOf(StringTable.GetString(112488));
			if (index >= 0)
			{
				path = path.Substring(0, index);
			}

			if (isWritable)
			{
				path = StringTable.GetString(112409) + path;
			}
			else
			{
				path = StringTable.GetString(112399) + path;
			}

			return path;
		}
	}
}
