/*
 * Exposes a file on disk as a binary data source that can be checked for existence and opened for
 * reading. The public constructor refuses a path whose file is missing, while the internal one can
 * skip that check. OpenReader hands the caller a BinaryReader over a read-only stream, and the
 * caller must dispose it.
 */
using System;
using System.IO;

namespace Support
{
	class FileAttachment : IBinaryDataSource
	{
		String filePath;

		public FileAttachment(String path)
		{
			this.filePath = path;

			if (this.Exists == false)
				throw new System.ApplicationException(StringTable.GetString(85261) + path);
		}

		/// <summary>
		/// With skipExistenceCheck true the existence check is skipped, for paths that may not exist yet.
		/// </summary>
		internal FileAttachment(String path, Boolean skipExistenceCheck)
		{
			this.filePath = path;

			if (skipExistenceCheck == false && this.Exists == false)
				throw new System.ApplicationException(StringTable.GetString(85261) + path);
		}

		public string FileName
		{
			get
			{
				return Path.GetFileName(this.filePath);
			}
		}

		public bool Exists
		{
			get
			{
				return File.Exists(this.filePath);
			}

		}

		public BinaryReader OpenReader()
		{
			try
			{
				return new BinaryReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read));
			}
			catch (System.Exception ex)
			{
				throw new System.ApplicationException(StringTable.GetString(85308) + this.filePath + StringTable.GetString(85246) + ex.Message, ex);
			}
		}
	}
}
